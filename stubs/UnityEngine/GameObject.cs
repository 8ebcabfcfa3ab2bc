// Stand-in for the Unity engine's GameObject, Component, Behaviour, MonoBehaviour and Collider:
// components, activation with the engine's message order (Awake, OnEnable, Start, OnDisable,
// OnDestroy), SendMessage and coroutines. Only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		private readonly Transform m_Transform;

		/// <summary>
		/// Any int is kept here, whereas Unity's layer accepts only 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_Transform = (Transform)AttachComponent(typeof(Transform));
			m_IsAsset = !inScene;
			EngineLoop.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf || m_IsAsset) {
					return false;
				}
				Transform parent = m_Transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) {
				return;
			}
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) {
				Activate(value);
			}
		}

		/// <summary>Sends the activation messages down the hierarchy, parents first.</summary>
		internal void Activate(bool active)
		{
			if (active != activeInHierarchy) {
				return;
			}
			foreach (Component c in m_Components.ToArray()) {
				var behaviour = c as MonoBehaviour;
				if (behaviour == null || c.m_Destroyed) {
					continue;
				}
				if (active) {
					behaviour.AwakeOnce();
					if (behaviour.enabled) {
						behaviour.SendEngineMessage("OnEnable");
					}
				} else {
					behaviour.StopAllCoroutines();
					if (behaviour.enabled) {
						behaviour.SendEngineMessage("OnDisable");
					}
				}
			}
			foreach (Transform child in m_Transform) {
				if (child.gameObject.m_ActiveSelf) {
					child.gameObject.Activate(active);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = AttachComponent(type);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null && activeInHierarchy) {
				behaviour.AwakeOnce();
				if (behaviour.enabled) {
					behaviour.SendEngineMessage("OnEnable");
				}
			}
			return component;
		}

		internal Component AttachComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			list.AddRange(m_Components.Where(c => !c.m_Destroyed).OfType<T>());
			foreach (Transform child in m_Transform) {
				child.gameObject.Collect(list, includeInactive);
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var behaviour in m_Components.OfType<MonoBehaviour>().ToArray()) {
				received |= behaviour.SendEngineMessage(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		/// <summary>The state a copy takes over besides the serialized fields.</summary>
		internal virtual void CopyEngineState(Component source) { }

		/// <summary>What the example's view of the screen shows for this component, if anything.</summary>
		internal virtual string Describe() { return null; }
	}

	public class Behaviour : Component
	{
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) {
					return;
				}
				m_Enabled = value;
				var behaviour = this as MonoBehaviour;
				if (behaviour != null && behaviour.m_Awoken && gameObject.activeInHierarchy) {
					behaviour.SendEngineMessage(value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal override void CopyEngineState(Component source)
		{
			m_Enabled = ((Behaviour)source).m_Enabled;
		}
	}

	public class Collider : Component
	{
		private bool m_Enabled = true;

		/// <summary>Covers the whole screen, so that it takes every tap on what lies behind it.</summary>
		internal bool m_CoversScreen;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		internal override void CopyEngineState(Component source)
		{
			m_Enabled = ((Collider)source).m_Enabled;
			m_CoversScreen = ((Collider)source).m_CoversScreen;
		}
	}

	public class BoxCollider : Collider { }

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal bool m_Awoken;
		internal bool m_Started;

		internal void AwakeOnce()
		{
			if (!m_Awoken) {
				m_Awoken = true;
				SendEngineMessage("Awake");
			}
		}

		/// <summary>
		/// Calls the named method, public or not, as the engine does; an exception is logged and
		/// the caller goes on.
		/// </summary>
		internal bool SendEngineMessage(string methodName, object value = null)
		{
			MethodInfo method = FindMethod(GetType(), methodName);
			if (method == null) {
				return false;
			}
			try {
				object ret = method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value });
				if (ret is IEnumerator) {
					StartCoroutine((IEnumerator)ret);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		private static MethodInfo FindMethod(Type type, string methodName)
		{
			string key = type.FullName + "." + methodName;
			MethodInfo method;
			if (!s_Methods.TryGetValue(key, out method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
				}
				s_Methods[key] = method;
			}
			return method;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			EngineLoop.AddCoroutine(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this);
		}
	}
}
