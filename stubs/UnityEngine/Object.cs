// Stand-in for the Unity engine's object model: Object (with Unity's null comparison for
// destroyed objects), Instantiate and Destroy. Only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_Name = string.Empty;
		internal bool m_Destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public override bool Equals(object other) { return other is Object && this == (Object)other; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Only a GameObject or a Component can be copied in this stub, and any other kind of
		/// Object, such as a ScriptableObject, throws the ArgumentException. Unity copies those
		/// kinds too.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			Cloner.CopyFields(map);
			clone.transform.localPosition = source.transform.position;
			clone.transform.localRotation = source.transform.rotation;
			clone.Activate(true);
			return map[original];
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T FindAnyObjectByType<T>() where T : Object
		{
			GameObject found = EngineLoop.Find(o => o.GetComponent(typeof(T)) != null);
			return found == null ? null : (T)(object)found.GetComponent(typeof(T));
		}

		/// <summary>Like the engine, the object goes at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) {
				EngineLoop.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj) {
				EngineLoop.DestroyNow(obj);
			}
		}
	}

	/// <summary>
	/// Copies a hierarchy as Instantiate does: serialized fields are copied and references inside
	/// the copied hierarchy point at the copies.
	/// </summary>
	internal static class Cloner
	{
		public static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name);
			clone.layer = source.layer;
			clone.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components) {
				if (c is Transform) {
					continue;
				}
				Component copy = clone.AttachComponent(c.GetType());
				copy.CopyEngineState(c);
				map[c] = copy;
			}
			foreach (Transform child in source.transform) {
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		public static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (var pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					foreach (FieldInfo field in Serialization.Fields(pair.Key.GetType(), true)) {
						field.SetValue(pair.Value, Copy(field.GetValue(pair.Key), map));
					}
				}
			}
		}

		private static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) {
				return null;
			}
			if (value is Object) {
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				var source = (Array)value;
				var array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					array.SetValue(Copy(source.GetValue(i), map), i);
				}
				return array;
			}
			if (value is IList) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					list.Add(Copy(item, map));
				}
				return list;
			}
			if (type.IsClass && type != typeof(string)) {
				object copy = Activator.CreateInstance(type, true);
				foreach (FieldInfo field in Serialization.Fields(type, false)) {
					field.SetValue(copy, Copy(field.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}
	}

	/// <summary>Which fields the engine serializes: public or [SerializeField], of a serializable type.</summary>
	internal static class Serialization
	{
		public static IEnumerable<FieldInfo> Fields(Type type, bool isComponent)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				if (isComponent && t.Namespace == "UnityEngine") {
					break;
				}
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized(field)) {
						yield return field;
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsNotSerialized) {
				return false;
			}
			if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) {
				return false;
			}
			return IsSerializableType(field.FieldType);
		}

		public static bool IsSerializableType(Type type)
		{
			if (type.IsArray) {
				return IsSerializableType(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return IsSerializableType(type.GetGenericArguments()[0]);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) {
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsGenericType) {
				return false;
			}
			return type.IsValueType ? type.Namespace == "UnityEngine" || type.IsSerializable : type.IsSerializable;
		}
	}
}
