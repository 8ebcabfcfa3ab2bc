using UnityEngine;

/// <summary>
/// Picks a character's animation by its motion set and weapon, and plays it.
/// </summary>
public static class Motion
{
	/// <summary>
	/// The idle in the inn: "m1_Sword_inn_idle00" for motion set 1, a sword, variation 0.
	/// </summary>
	public static void PlayIdleForInn(int variation, Animation animation, int motionType, WeaponModel.WeaponType weaponType, ref string currentAnimationName)
	{
		Play(animation, string.Format("m{0}_{1}_inn_idle{2:D2}", motionType, weaponType, variation), false, ref currentAnimationName);
	}

	/// <summary>
	/// The win pose: "Sword_win" for a sword.
	/// </summary>
	public static void CrossFadeWin(Animation animation, WeaponModel.WeaponType weaponType, ref string currentAnimationName)
	{
		Play(animation, weaponType + "_win", true, ref currentAnimationName);
	}

	private static void Play(Animation animation, string clipName, bool crossFade, ref string currentAnimationName)
	{
		if (animation.GetClip(clipName) == null) {
			Debug.LogWarning("No animation " + clipName);
			return;
		}
		if (crossFade) {
			animation.CrossFade(clipName);
		} else {
			animation.Play(clipName);
		}
		currentAnimationName = clipName;
	}
}
