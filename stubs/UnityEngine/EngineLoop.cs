// Stand-in for the Unity engine's frame loop, which the host (the example or a test) drives:
// Start, Update, coroutines, LateUpdate and OnGUI each frame, then the objects destroyed during
// it. Also Time and the coroutine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>The length of one frame, in seconds.</summary>
		public const float FrameTime = 1f / 30f;

		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<Object> s_DestroyQueue = new List<Object>();

		/// <summary>The scene's top objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get { return s_Objects.Where(o => !o.m_IsAsset && o.transform.parent == null).ToArray(); }
		}

		public static GameObject Find(Func<GameObject, bool> match)
		{
			return s_Objects.FirstOrDefault(o => o.activeInHierarchy && match(o));
		}

		/// <summary>The K-th active object of that name, in the order they were made.</summary>
		public static GameObject Find(string name, int nth = 1)
		{
			int seen = 0;
			return Find(o => o.name == name && ++seen == nth);
		}

		internal static void Register(GameObject obj) { s_Objects.Add(obj); }

		/// <summary>
		/// What the UI camera does on a tap of the K-th active object of that name: it gets
		/// OnClick, if its collider takes clicks and no collider covering the screen lies in front
		/// of it, then a frame runs. Returns why it could not.
		/// </summary>
		public static string Click(string name, int nth = 1)
		{
			GameObject target = Find(name, nth);
			if (target == null) {
				return "no active object named " + name;
			}
			Collider collider = target.GetComponent<Collider>();
			if (collider != null && !collider.enabled) {
				return name + " does not take clicks";
			}
			GameObject cover = Roots.SelectMany(DrawOrder).SkipWhile(o => !ReferenceEquals(o, target)).Skip(1).FirstOrDefault(o => {
				Collider c = o.GetComponent<Collider>();
				return c != null && c.enabled && c.m_CoversScreen;
			});
			if (cover != null) {
				return name + " is covered by " + cover.name + ", which takes the tap";
			}
			target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			Frame();
			return null;
		}

		/// <summary>The active objects from back to front: the hierarchy depth first, as it is drawn.</summary>
		private static IEnumerable<GameObject> DrawOrder(GameObject obj)
		{
			if (!obj.activeInHierarchy) {
				yield break;
			}
			yield return obj;
			foreach (Transform child in obj.transform) {
				foreach (GameObject o in DrawOrder(child.gameObject)) {
					yield return o;
				}
			}
		}

		/// <summary>
		/// The active objects, one a line, indented by depth: name, local position (when not zero)
		/// and scale (when not one), and what each component shows (label text, sprite, texture, slider value).
		/// </summary>
		public static string Describe(GameObject under = null)
		{
			var text = new System.Text.StringBuilder();
			foreach (GameObject root in under == null ? Roots : new[] { under }) {
				Describe(root, 0, text);
			}
			foreach (string control in GUI.Controls) {
				text.AppendLine("GUI " + control);
			}
			return text.ToString();
		}

		private static void Describe(GameObject obj, int depth, System.Text.StringBuilder text)
		{
			if (!obj.activeInHierarchy) {
				return;
			}
			Transform t = obj.transform;
			text.Append(new string(' ', depth * 2)).Append(obj.name);
			if (t.localPosition != Vector3.zero) {
				text.Append("  pos ").Append(t.localPosition);
			}
			if (t.localScale != Vector3.one) {
				text.Append("  scale ").Append(t.localScale);
			}
			foreach (Component c in obj.m_Components) {
				string shown = c.Describe();
				if (shown != null) {
					text.Append("  | ").Append(shown);
				}
			}
			text.AppendLine();
			foreach (Transform child in t) {
				Describe(child.gameObject, depth + 1, text);
			}
		}

		private static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_Posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

		/// <summary>Runs the action at the start of the next frame, from any thread.</summary>
		public static void Post(Action action)
		{
			s_Posted.Enqueue(action);
		}

		public static void Frame()
		{
			Action posted;
			while (s_Posted.TryDequeue(out posted)) {
				try {
					posted();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;
			Time.frameCount++;

			MonoBehaviour[] behaviours = ActiveBehaviours();
			foreach (MonoBehaviour b in behaviours) {
				if (!b.m_Started && b.m_Awoken && b.enabled && b.gameObject.activeInHierarchy) {
					b.m_Started = true;
					b.SendEngineMessage("Start");
				}
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.m_Started && b.enabled && b.gameObject.activeInHierarchy) {
					b.SendEngineMessage("Update");
				}
			}
			foreach (Coroutine c in s_Coroutines.ToArray()) {
				if (!c.m_Done && c.IsReady()) {
					c.Step();
				}
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (MonoBehaviour b in ActiveBehaviours()) {
				if (b.m_Started && b.enabled) {
					b.SendEngineMessage("LateUpdate");
				}
			}
			GUI.BeginFrame();
			foreach (MonoBehaviour b in ActiveBehaviours()) {
				if (b.m_Started && b.enabled) {
					b.SendEngineMessage("OnGUI");
				}
			}
			GUI.EndFrame();
			FlushDestroyed();
		}

		/// <summary>With RealTime, Run paces the frames by the clock, so that outside work (a server's answer) keeps up.</summary>
		public static bool RealTime;

		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - FrameTime * 0.5f; t += FrameTime) {
				Frame();
				if (RealTime) {
					System.Threading.Thread.Sleep((int)(FrameTime * 1000f));
				}
			}
		}

		/// <summary>Runs frames until the condition holds, for at most the given seconds of the clock.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!condition()) {
				if (clock.Elapsed.TotalSeconds > maxSeconds) {
					return false;
				}
				Frame();
				System.Threading.Thread.Sleep(2);
			}
			return true;
		}

		/// <summary>Destroys the whole scene and sets the clock back, as loading an empty scene would.</summary>
		public static void Reset()
		{
			foreach (GameObject root in Roots) {
				DestroyNow(root);
			}
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			Time.time = 0f;
			Time.frameCount = 0;
		}

		private static MonoBehaviour[] ActiveBehaviours()
		{
			return s_Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_Components.OfType<MonoBehaviour>()).ToArray();
		}

		internal static void AddCoroutine(Coroutine c) { s_Coroutines.Add(c); }

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines) {
				if (ReferenceEquals(c.m_Owner, owner)) {
					c.m_Done = true;
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj)) {
				s_DestroyQueue.Add(obj);
			}
		}

		private static void FlushDestroyed()
		{
			while (s_DestroyQueue.Count > 0) {
				Object obj = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) {
				return;
			}
			var go = obj as GameObject;
			if (go == null && obj is Transform) {
				go = ((Transform)obj).gameObject;
			}
			if (go != null) {
				if (go.activeInHierarchy) {
					go.Activate(false);
				}
				DestroyHierarchy(go);
				if (go.transform.parent != null) {
					go.transform.parent.m_Children.Remove(go.transform);
				}
				return;
			}
			var component = obj as Component;
			if (component != null) {
				var behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.enabled && component.gameObject.activeInHierarchy) {
					behaviour.StopAllCoroutines();
					behaviour.SendEngineMessage("OnDisable");
				}
				DestroyComponent(component);
				component.gameObject.m_Components.Remove(component);
				return;
			}
			obj.m_Destroyed = true;
		}

		private static void DestroyHierarchy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray()) {
				DestroyComponent(c);
			}
			go.m_Destroyed = true;
			s_Objects.Remove(go);
			foreach (Transform child in go.transform) {
				DestroyHierarchy(child.gameObject);
			}
		}

		private static void DestroyComponent(Component c)
		{
			var behaviour = c as MonoBehaviour;
			if (behaviour != null) {
				behaviour.StopAllCoroutines();
				if (behaviour.m_Awoken) {
					behaviour.SendEngineMessage("OnDestroy");
				}
			}
			c.m_Destroyed = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>A running coroutine; nested enumerators and waits are kept on a stack.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		private object m_Waiting;
		private float m_WaitUntil;
		private int m_StepFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}

		internal bool IsReady()
		{
			if (Time.frameCount <= m_StepFrame) {
				return false;
			}
			if (m_Waiting is WaitForSeconds) {
				return Time.time >= m_WaitUntil - 1E-04f;
			}
			if (m_Waiting is Coroutine) {
				return ((Coroutine)m_Waiting).m_Done;
			}
			return true;
		}

		internal void Step()
		{
			m_Waiting = null;
			m_StepFrame = Time.frameCount;
			while (!m_Done && m_Stack.Count > 0) {
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					m_Done = true;
					return;
				}
				if (!moved) {
					m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) {
					m_Stack.Push((IEnumerator)current);
					continue;
				}
				if (current is WaitForSeconds) {
					m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
				}
				m_Waiting = current;
				if (current is Coroutine && ((Coroutine)current).m_Done) {
					continue;
				}
				return;
			}
			m_Done = true;
		}
	}
}
