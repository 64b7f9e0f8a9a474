// Stand-in for UnityEngine.Vector3 (Unity engine): 3D vector value type with Unity's API and conventions
// (left-handed, Y up, == within 1e-5, ToString "(x, y, z)" with one decimal).
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1e-5f;

		public const float kEpsilonNormalSqrt = 1e-15f;

		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0f;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }

		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		[IgnoreDataMember]
		public Vector3 normalized
		{
			get { return Normalize(this); }
		}

		[IgnoreDataMember]
		public float magnitude
		{
			get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); }
		}

		[IgnoreDataMember]
		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float mag = Magnitude(value);
			if (mag > kEpsilon)
			{
				return value / mag;
			}
			return zero;
		}

		public static float Magnitude(Vector3 vector)
		{
			return vector.magnitude;
		}

		public static float SqrMagnitude(Vector3 vector)
		{
			return vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
		}

		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(
				lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Min(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z));
		}

		public static Vector3 Max(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z));
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toVector = target - current;
			float sqDist = toVector.sqrMagnitude;
			if (sqDist == 0f || (maxDistanceDelta >= 0f && sqDist <= maxDistanceDelta * maxDistanceDelta))
			{
				return target;
			}
			float dist = (float)Math.Sqrt(sqDist);
			return current + toVector / dist * maxDistanceDelta;
		}

		// Turns the direction of current toward target by at most maxRadiansDelta and moves its length
		// toward target's by at most maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float magCur = current.magnitude;
			float magTgt = target.magnitude;
			if (magCur < kEpsilon || magTgt < kEpsilon)
			{
				return MoveTowards(current, target, maxMagnitudeDelta);
			}
			Vector3 dirCur = current / magCur;
			Vector3 dirTgt = target / magTgt;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(dirCur, dirTgt), -1f, 1f));
			float newMag = Mathf.MoveTowards(magCur, magTgt, maxMagnitudeDelta);
			float step = Math.Min(angle, maxRadiansDelta);
			step = Math.Max(step, angle - (float)Math.PI);
			return RotateDirection(dirCur, dirTgt, step) * newMag;
		}

		// Rotates the unit vector from by angle radians in the plane it shares with the unit vector to.
		private static Vector3 RotateDirection(Vector3 from, Vector3 to, float angle)
		{
			Vector3 perp = to - from * Dot(from, to);
			float perpMag = perp.magnitude;
			if (perpMag < kEpsilon)
			{
				// Parallel or opposite: any perpendicular will do.
				perp = Cross(from, Math.Abs(from.y) < 0.99f ? up : right);
				perpMag = perp.magnitude;
				if (Dot(from, to) > 0f)
				{
					return from;
				}
			}
			perp /= perpMag;
			return from * (float)Math.Cos(angle) + perp * (float)Math.Sin(angle);
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Dot(onNormal, onNormal);
			if (sqrMag < Mathf.Epsilon)
			{
				return zero;
			}
			return onNormal * (Dot(vector, onNormal) / sqrMag);
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < kEpsilonNormalSqrt)
			{
				return 0f;
			}
			float dot = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
			return (float)Math.Acos(dot) * Mathf.Rad2Deg;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			float dx = lhs.x - rhs.x;
			float dy = lhs.y - rhs.y;
			float dz = lhs.z - rhs.z;
			return dx * dx + dy * dy + dz * dz < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Vector3 other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		}

		public override bool Equals(object other)
		{
			return other is Vector3 && Equals((Vector3)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return ToString("F1");
		}

		public string ToString(string format)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(" + x.ToString(format, c) + ", " + y.ToString(format, c) + ", " + z.ToString(format, c) + ")";
		}
	}
}
