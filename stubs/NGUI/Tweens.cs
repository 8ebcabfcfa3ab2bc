// Stand-in for NGUI's tweeners and slider: only the members the game's scripts call. A tweener
// plays from "from" to "to" over its duration while enabled, then disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	private float mFactor;

	public void ResetToBeginning()
	{
		mFactor = 0f;
		Sample(0f);
	}

	public void PlayForward()
	{
		enabled = true;
	}

	void Update()
	{
		mFactor = duration <= 0f ? 1f : Mathf.Clamp01(mFactor + Time.deltaTime / duration);
		Sample(mFactor);
		if (mFactor >= 1f) {
			enabled = false;
		}
	}

	protected abstract void Sample(float factor);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.mFactor = 0f;
		tween.enabled = true;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor) { transform.localScale = Vector3.LerpUnclamped(from, to, factor); }

	/// <summary>
	/// NGUI's Begin, when the duration is zero or less, samples the end value at once and disables
	/// the tweener. These Begin methods leave that to the next Update.
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor) { transform.localPosition = Vector3.LerpUnclamped(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void Sample(float factor) { transform.localRotation = Quaternion.Slerp(from, to, factor); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation;
		tween.to = rot;
		return tween;
	}
}

public class UISlider : MonoBehaviour
{
	public float value;

	internal override string Describe() { return "slider " + value.ToString("F2"); }
}
