// Stand-in for iTween: only the calls the game's scripts make, run over the engine's frames.
// Tweens move, scale or count a value after their delay, eased, once or looped; onstart,
// onupdate and oncomplete are given as delegates. Keys are read without regard to case.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeInCubic,
		easeOutExpo,
		easeOutBack,
		easeOutElastic,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	private enum Kind
	{
		Move,
		Scale,
		Value,
	}

	private Kind m_Kind;
	private Hashtable m_Args;
	private string m_Name;
	private float m_Time;
	private float m_Delay;
	private EaseType m_Ease;
	private LoopType m_Loop;
	private bool m_IsLocal;
	private Vector3[] m_Points;
	private float m_From;
	private float m_To;
	private float m_Elapsed;
	private bool m_Started;
	private bool m_Reverse;
	private bool m_Stopped;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in Running(target)) {
			tween.Halt();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in Running(target).Where(t => t.m_Name == name)) {
			tween.Halt();
		}
	}

	/// <summary>Jumps the named tweens to their end and runs their oncomplete.</summary>
	public static void StopAndCompleteByName(GameObject target, string name)
	{
		foreach (iTween tween in Running(target).Where(t => t.m_Name == name)) {
			tween.Begin();
			tween.Apply(1f);
			tween.Halt();
			tween.Call("oncomplete");
		}
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (kind != Kind.Value) {
			// A new move or scale replaces the one running on the same object.
			foreach (iTween old in Running(target).Where(t => t.m_Kind == kind)) {
				old.Halt();
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.m_Args = args;
		tween.m_Name = args["name"] as string;
		// Only the keys read here have an effect. Others, such as speed, are ignored in this stub,
		// whereas iTween can take speed in place of time.
		tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.m_Ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.m_Loop = args.ContainsKey("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		tween.m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		if (kind == Kind.Value) {
			tween.m_From = Convert.ToSingle(args["from"]);
			tween.m_To = Convert.ToSingle(args["to"]);
		}
	}

	private static iTween[] Running(GameObject target)
	{
		return target.GetComponentsInChildren<iTween>(true).Where(t => t.gameObject == target && !t.m_Stopped).ToArray();
	}

	private void Halt()
	{
		m_Stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (m_Stopped) {
			return;
		}
		if (m_Delay > 0f) {
			m_Delay -= Time.deltaTime;
			if (m_Delay > 1E-04f) {
				return;
			}
		}
		if (!m_Started) {
			Begin();
			Call("onstart");
		}
		m_Elapsed += Time.deltaTime;
		float t = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / m_Time);
		Apply(m_Reverse ? 1f - t : t);
		Call("onupdate");
		if (t < 1f) {
			return;
		}
		switch (m_Loop) {
		case LoopType.loop:
			m_Elapsed = 0f;
			break;
		case LoopType.pingPong:
			m_Elapsed = 0f;
			m_Reverse = !m_Reverse;
			break;
		default:
			Halt();
			Call("oncomplete");
			break;
		}
	}

	/// <summary>Takes the start where the object stands when the tween begins.</summary>
	private void Begin()
	{
		if (m_Started) {
			return;
		}
		m_Started = true;
		Vector3 current = m_Kind == Kind.Scale ? transform.localScale : m_IsLocal ? transform.localPosition : transform.position;
		if (m_Args.ContainsKey("path")) {
			m_Points = new[] { current }.Concat((Vector3[])m_Args["path"]).ToArray();
		} else if (m_Kind != Kind.Value) {
			m_Points = new[] { current, (Vector3)m_Args[m_Kind == Kind.Scale ? "scale" : "position"] };
		}
	}

	private void Apply(float t)
	{
		float eased = Ease(m_Ease, t);
		if (m_Kind == Kind.Value) {
			m_Args["value"] = m_From + (m_To - m_From) * eased;
			return;
		}
		Vector3 value = PointOnPath(eased);
		if (m_Kind == Kind.Scale) {
			transform.localScale = value;
		} else if (m_IsLocal) {
			transform.localPosition = value;
		} else {
			transform.position = value;
		}
	}

	/// <summary>The point at this share of the path's length; eases past the ends go on along the end segments.</summary>
	private Vector3 PointOnPath(float t)
	{
		float total = 0f;
		for (int i = 1; i < m_Points.Length; i++) {
			total += Vector3.Distance(m_Points[i - 1], m_Points[i]);
		}
		float distance = t * total;
		for (int i = 1; i < m_Points.Length; i++) {
			float segment = Vector3.Distance(m_Points[i - 1], m_Points[i]);
			bool last = i == m_Points.Length - 1;
			if ((distance <= segment || last) && (segment > 0f || last)) {
				return segment > 0f ? Vector3.LerpUnclamped(m_Points[i - 1], m_Points[i], distance / segment) : m_Points[i];
			}
			distance -= segment;
		}
		return m_Points[m_Points.Length - 1];
	}

	/// <summary>
	/// Callbacks are delegates and run directly here. iTween itself takes method names and sends
	/// them as messages to the target object, which by default is the tweened one.
	/// </summary>
	private void Call(string key)
	{
		object callback = m_Args[key];
		try {
			if (callback is Action) {
				((Action)callback)();
			} else if (callback is Action<float>) {
				((Action<float>)callback)((float)m_Args["value"]);
			}
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease) {
		case EaseType.linear:
			return t;
		case EaseType.easeOutQuad:
			return -t * (t - 2f);
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeOutBack:
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		case EaseType.easeOutElastic:
			if (t <= 0f || t >= 1f) {
				return t;
			}
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
		default:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}

	internal override string Describe() { return "tween " + (m_Name ?? m_Kind.ToString()); }
}
