// Stand-in for Unity's serializer (Unity engine): which fields Unity serializes, the defaults its loader leaves
// in them (empty arrays and lists, "" strings, new [Serializable] objects, blank placeholders for missing art and
// engine objects), and Object.Instantiate as a deep clone with references inside the clone remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class Serializer
	{
		private const BindingFlags c_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, FieldInfo[]> s_serializedFields = new Dictionary<Type, FieldInfo[]>();

		private static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();

		private static readonly Assembly s_engineAssembly = typeof(Object).Assembly;

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == s_engineAssembly;
		}

		private static bool IsFrameworkBase(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
		}

		/// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized], of a serializable type.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_serializedFields.TryGetValue(type, out FieldInfo[] found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; !IsFrameworkBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(c_fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
					{
						continue;
					}
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					{
						continue;
					}
					if (IsSerializableType(f.FieldType, 0))
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			s_serializedFields[type] = found;
			return found;
		}

		private static FieldInfo[] AllFields(Type type)
		{
			if (s_allFields.TryGetValue(type, out FieldInfo[] found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; !IsFrameworkBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(c_fields))
				{
					if (!f.IsLiteral && !f.IsNotSerialized && !(f.IsInitOnly && f.FieldType.IsValueType))
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			s_allFields[type] = found;
			return found;
		}

		internal static bool IsSerializableType(Type t, int depth)
		{
			if (depth > 1)
			{
				return false;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
			{
				return false;
			}
			if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))
			{
				return false;
			}
			return t.IsSerializable || (IsEngineType(t) && (t.IsValueType || t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)));
		}

		/// <summary>Fills the null serialized fields of a game component as Unity's loader leaves them.</summary>
		internal static void ApplyDefaults(Object target)
		{
			if (IsEngineType(target.GetType()))
			{
				return;
			}
			FillDefaults(target, target as Component, 0);
		}

		internal static void FillDefaults(object target, Component owner, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType)
				{
					continue;
				}
				object value = DefaultFor(f.FieldType, f.Name, owner, depth);
				if (value != null)
				{
					f.SetValue(target, value);
				}
			}
		}

		private static object DefaultFor(Type type, string fieldName, Component owner, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return Placeholder(type, fieldName, owner);
			}
			if (depth < 7 && type.IsSerializable && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object value = Activator.CreateInstance(type, true);
				FillDefaults(value, owner, depth + 1);
				return value;
			}
			return null;
		}

		/// <summary>A blank placeholder for a missing engine object (art, UI, audio): named after the field it fills.</summary>
		internal static Object Placeholder(Type type, string fieldName, Component owner)
		{
			if (!IsEngineType(type) || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(Object))
			{
				return null;
			}
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				if (owner == null)
				{
					return null;
				}
				GameObject child = new GameObject(fieldName);
				child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject))
				{
					return child;
				}
				return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
			}
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = fieldName;
			return asset;
		}

		// ---- Instantiate ----------------------------------------------------------------------------------

		internal sealed class CloneContext
		{
			public readonly Dictionary<object, object> m_map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		}

		internal static void CopyFields(Object source, Object clone, CloneContext context)
		{
			bool engine = IsEngineType(source.GetType());
			foreach (FieldInfo f in engine ? AllFields(source.GetType()) : SerializedFields(source.GetType()))
			{
				if (f.IsInitOnly && !engine)
				{
					continue;
				}
				object value = f.GetValue(source);
				f.SetValue(clone, CopyValue(value, context, engine, 0));
			}
		}

		private static object CopyValue(object value, CloneContext context, bool engine, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (value is Object obj)
			{
				return context.m_map.TryGetValue(obj, out object mapped) ? mapped : obj;
			}
			// A game struct (boxed afresh by GetValue): its references are remapped like a class's.
			if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsSerializable && !IsEngineType(type) && depth <= 8)
			{
				foreach (FieldInfo f in AllSerializableFields(type))
				{
					f.SetValue(value, CopyValue(f.GetValue(value), context, false, depth + 1));
				}
				return value;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || depth > 8)
			{
				return value;
			}
			if (context.m_map.TryGetValue(value, out object done))
			{
				return done;
			}
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate single in d.GetInvocationList())
				{
					Delegate copy = single;
					if (single.Target is Object target && context.m_map.TryGetValue(target, out object newTarget))
					{
						copy = Delegate.CreateDelegate(single.GetType(), newTarget, single.Method);
					}
					result = Delegate.Combine(result, copy);
				}
				return result;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				context.m_map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), context, engine, depth + 1), i);
				}
				return copy;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				context.m_map[value] = copy;
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, context, engine, depth + 1));
				}
				return copy;
			}
			if (value is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				context.m_map[value] = copy;
				foreach (DictionaryEntry entry in dict)
				{
					copy[entry.Key] = CopyValue(entry.Value, context, engine, depth + 1);
				}
				return copy;
			}
			bool engineValue = IsEngineType(type);
			if (!engineValue && !type.IsSerializable)
			{
				return value;
			}
			if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
			{
				return value;
			}
			object clone = RuntimeHelpers.GetUninitializedObject(type);
			context.m_map[value] = clone;
			foreach (FieldInfo f in engineValue ? AllFields(type) : AllSerializableFields(type))
			{
				f.SetValue(clone, CopyValue(f.GetValue(value), context, engineValue, depth + 1));
			}
			return clone;
		}

		private static IEnumerable<FieldInfo> AllSerializableFields(Type type)
		{
			foreach (FieldInfo f in AllFields(type))
			{
				yield return f;
			}
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null)
			{
				Object asset = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				CloneContext assetContext = new CloneContext();
				assetContext.m_map[original] = asset;
				CopyFields(original, asset, assetContext);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			CloneContext context = new CloneContext();
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject cloneRoot = CloneHierarchy(sourceRoot.transform, context, pairs);
			cloneRoot.name = sourceRoot.name + "(Clone)";
			foreach ((Component source, Component clone) in pairs)
			{
				if (!(source is Transform))
				{
					CopyFields(source, clone, context);
				}
			}
			Engine.BeginDeferredAwake();
			try
			{
				foreach (Transform t in Engine.Subtree(cloneRoot.transform))
				{
					Engine.RegisterClone(t.gameObject, t == cloneRoot.transform);
					foreach (Component c in t.gameObject.m_components)
					{
						Engine.QueueAwake(c);
					}
				}
				if (parent != null)
				{
					cloneRoot.transform.SetParent(parent, false);
				}
				if (position != null)
				{
					cloneRoot.transform.position = position.Value;
					cloneRoot.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				Engine.EndDeferredAwake();
			}
			if (original is Component originalComponent)
			{
				return context.m_map[originalComponent] as Object;
			}
			return cloneRoot;
		}

		private static GameObject CloneHierarchy(Transform source, CloneContext context, List<(Component, Component)> pairs)
		{
			GameObject src = source.gameObject;
			GameObject clone = new GameObject(src.name, true);
			clone.m_activeSelf = src.m_activeSelf;
			clone.tag = src.tag;
			clone.layer = src.layer;
			clone.hideFlags = src.hideFlags;
			context.m_map[src] = clone;
			context.m_map[src.transform] = clone.transform;
			RectTransform srcRect = src.m_transform;
			RectTransform dstRect = clone.m_transform;
			dstRect.localPosition = srcRect.localPosition;
			dstRect.localRotation = srcRect.localRotation;
			dstRect.localScale = srcRect.localScale;
			dstRect.sizeDelta = srcRect.sizeDelta;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Engine.AttachComponent(clone, copy);
				if (c is Behaviour b)
				{
					((Behaviour)copy).SetEnabledSilently(b.enabled);
				}
				context.m_map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in source.m_children)
			{
				GameObject childClone = CloneHierarchy(child, context, pairs);
				childClone.transform.m_parent = clone.transform;
				clone.transform.m_children.Add(childClone.transform);
			}
			return clone;
		}
	}
}
