// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			if ((object)sourceGo == null && original is Component component) sourceGo = component.gameObject;
			if ((object)sourceGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var plainMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, copy } };
				CopyFields(original, copy, plainMap);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineLoop.Suspend();
			GameObject clone;
			try
			{
				clone = CloneTree(sourceGo, map);
				clone.name = sourceGo.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				Transform t = clone.transform;
				Transform source = sourceGo.transform;
				if (parent != null)
				{
					if (position.HasValue || worldSpace)
					{
						t.SetParent(parent, false);
						t.position = position ?? source.position;
						t.rotation = rotation ?? source.rotation;
					}
					else
					{
						t.SetParent(parent, false);
					}
				}
				else if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
			}
			finally
			{
				EngineLoop.Resume();
			}
			if (clone.activeInHierarchy) EngineLoop.ChangeActive(clone, true);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			go.m_Active = source.m_Active;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			map[source] = go;
			Transform st = source.transform;
			if (st is RectTransform sourceRect)
			{
				var rect = (RectTransform)go.AddComponent(typeof(RectTransform));
				rect.anchorMin = sourceRect.anchorMin;
				rect.anchorMax = sourceRect.anchorMax;
				rect.sizeDelta = sourceRect.sizeDelta;
				rect.pivot = sourceRect.pivot;
				rect.anchoredPosition3D = sourceRect.anchoredPosition3D;
			}
			else
			{
				go.transform.localPosition = st.localPosition;
			}
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			map[st] = go.transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				Transform ct = childCopy.transform;
				ct.m_Parent = go.transform;
				go.transform.m_Children.Add(ct);
				if (ct is RectTransform rt) rt.anchoredPosition3D = ((RectTransform)child).anchoredPosition3D;
				else ct.localPosition = child.localPosition;
			}
			return go;
		}

		/// <summary>
		/// Every instance field that is not readonly or NonSerialized is copied, private ones
		/// included, whereas Unity's Instantiate copies only serialized fields and leaves other
		/// private fields at their initial values.
		/// </summary>
		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != "System")
			{
				if (!type.IsValueType && map.TryGetValue(value, out object seen)) return seen;
				object copy = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
				if (!type.IsValueType) map[value] = copy;
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
						f.SetValue(copy, CopyValue(f.GetValue(value), map));
					}
				}
				return copy;
			}
			// Other reference values, such as a Dictionary or a class without Serializable, are
			// shared with the source here, whereas Unity's Instantiate does not copy such fields.
			return value;
		}
	}
}
