using UnityEngine;

// The player car's physics on its Rigidbody: throttle toward a top speed (km/h) with the wheels' torque,
// brakes, sideways grip per wheel, a steer helper that turns the velocity with the car, and special forces.
// Wheels: 0 front right, 1 front left, 2 back right, 3 back left; the ground is the plane y = 0.
[RequireComponent(typeof(Rigidbody))]
public class CarController : MonoBehaviour
{
	[SerializeField] private float m_topSpeed = 120f;
	[SerializeField] private float m_fullTorqueOverAllWheels = 6000f;
	[SerializeField] private float m_brakeDeceleration = 20f;
	[SerializeField] private float m_rollDeceleration = 2f;
	[SerializeField] [Range(0f, 1f)] private float m_steerHelper = 0.6f;
	[SerializeField] private float m_lateralGrip = 6f;
	[SerializeField] private float m_wheelRadius = 0.35f;
	[SerializeField] private Vector3[] m_wheelPositions = new Vector3[]
	{
		new Vector3(0.8f, 0.35f, 1.4f), new Vector3(-0.8f, 0.35f, 1.4f), new Vector3(0.8f, 0.35f, -1.4f), new Vector3(-0.8f, 0.35f, -1.4f)
	};

	public HealthController m_healthController;
	public RammingController m_rammingController;

	private Rigidbody m_rigidbody;
	private float[] m_wheelGrip = new float[] { 1f, 1f, 1f, 1f };
	private float m_oldRotation;

	public Vector3 CurrentVelocity
	{
		get { return m_rigidbody.velocity; }
	}

	public float CurrentSpeed
	{
		get { return m_rigidbody.velocity.magnitude * 3.6f; }
	}

	public float MaxSpeed
	{
		get { return m_topSpeed; }
	}

	public float BaseTopSpeed
	{
		get { return m_topSpeed; }
		set { m_topSpeed = value; }
	}

	public float Revs
	{
		get { return Mathf.Clamp01(CurrentSpeed / m_topSpeed); }
	}

	private void Awake()
	{
		m_rigidbody = GetComponent<Rigidbody>();
		if (m_healthController == null)
		{
			m_healthController = GetComponent<HealthController>();
		}
		if (m_rammingController == null)
		{
			m_rammingController = GetComponentInChildren<RammingController>();
		}
		m_oldRotation = transform.eulerAngles.y;
	}

	public void SetMaxSpeed(float topSpeed)
	{
		m_topSpeed = topSpeed;
	}

	public void SetTorque(float torque)
	{
		m_fullTorqueOverAllWheels = torque;
	}

	public void SetSteerHelper(float steerHelper)
	{
		m_steerHelper = Mathf.Clamp01(steerHelper);
	}

	public Vector3 GetWheelPosition(int wheel)
	{
		return transform.TransformPoint(m_wheelPositions[wheel]);
	}

	public bool IsWheelOnGround(int wheel)
	{
		return GetWheelPosition(wheel).y - m_wheelRadius < 0.1f;
	}

	public int GetWheelsOnGround()
	{
		int count = 0;
		for (int i = 0; i < 4; i++)
		{
			if (IsWheelOnGround(i))
			{
				count++;
			}
		}
		return count;
	}

	public void SetWheelGrip(int wheel, float grip)
	{
		m_wheelGrip[wheel] = grip;
	}

	public float GetWheelRPM(int wheel)
	{
		if (!IsWheelOnGround(wheel))
		{
			return 0f;
		}
		return Vector3.Dot(m_rigidbody.velocity, transform.forward) * 60f / (2f * Mathf.PI * m_wheelRadius);
	}

	public void AddSpecialForce(Vector3 force, Vector3 relativePoint, ForceMode mode)
	{
		m_rigidbody.AddForceAtPosition(force, transform.position + relativePoint, mode);
	}

	// steer and footbrake (reverse) are unused by this car: the user control turns it and never reverses.
	public void Move(float steer, float accel, float footbrake, float handbrake, float speedFactor)
	{
		float deltaTime = Time.fixedDeltaTime;
		float yaw = transform.eulerAngles.y;
		float turn = Mathf.DeltaAngle(m_oldRotation, yaw);
		m_oldRotation = yaw;
		float onGround = GetWheelsOnGround() * 0.25f;
		if (onGround == 0f)
		{
			return;
		}

		Vector3 velocity = m_rigidbody.velocity;
		Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
		if (Mathf.Abs(turn) < 10f)
		{
			flat = Quaternion.AngleAxis(turn * m_steerHelper, Vector3.up) * flat;
		}
		Vector3 forward = transform.forward;
		forward.y = 0f;
		forward.Normalize();
		float grip = (m_wheelGrip[0] + m_wheelGrip[1] + m_wheelGrip[2] + m_wheelGrip[3]) * 0.25f * onGround;
		float forwardSpeed = Vector3.Dot(flat, forward);
		Vector3 side = (flat - forward * forwardSpeed) * Mathf.Clamp01(1f - m_lateralGrip * grip * deltaTime);

		float targetSpeed = m_topSpeed / 3.6f * Mathf.Clamp01(speedFactor);
		if (handbrake > 0f)
		{
			forwardSpeed = Mathf.MoveTowards(forwardSpeed, 0f, m_brakeDeceleration * Mathf.Clamp01(handbrake) * deltaTime);
		}
		else if (accel > 0f && forwardSpeed < targetSpeed)
		{
			float acceleration = m_fullTorqueOverAllWheels / (m_wheelRadius * m_rigidbody.mass) * grip;
			forwardSpeed = Mathf.Min(forwardSpeed + acceleration * Mathf.Clamp01(accel) * deltaTime, targetSpeed);
		}
		else
		{
			float target = accel > 0f ? targetSpeed : 0f;
			forwardSpeed = Mathf.MoveTowards(forwardSpeed, target, (accel > 0f ? m_brakeDeceleration : m_rollDeceleration) * deltaTime);
		}

		flat = forward * forwardSpeed + side;
		m_rigidbody.velocity = new Vector3(flat.x, velocity.y, flat.z);
	}
}
