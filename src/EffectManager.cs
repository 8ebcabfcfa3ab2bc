using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
	/// <summary>
	/// Removes the effect; immediate removes it now, otherwise at the end of the frame.
	/// </summary>
	public void Destroy(EffectController effect, bool immediate)
	{
		if (immediate) {
			DestroyImmediate(effect.gameObject);
		} else {
			Destroy(effect.gameObject);
		}
	}
}
