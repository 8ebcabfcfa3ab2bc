using UnityEngine;

/// <summary>
/// Plays the game's music, sound effects and jingles. There is no audio device here: what would
/// play is logged, and the music playing is kept.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public enum BGM
	{
		None,
		Area,
	}

	public enum SE
	{
		count,
		dialog_open,
		dungeon_result_treasure,
		result_star,
	}

	public enum JINGLE
	{
		Levelup,
	}

	public BGM CurrentBGM = BGM.None;

	/// <summary>
	/// Starts the music.
	/// </summary>
	public void Play(BGM bgm, bool loop, System.Action onEnd)
	{
		CurrentBGM = bgm;
		Debug.Log("[Sound] BGM " + bgm + (loop ? " (loop)" : string.Empty));
	}

	public void Play(SE se, bool loop, float delay = 0f)
	{
		Debug.Log("[Sound] SE " + se + (loop ? " (loop)" : string.Empty));
	}

	public void Play(JINGLE jingle, bool loop)
	{
		Debug.Log("[Sound] JINGLE " + jingle + (loop ? " (loop)" : string.Empty));
	}
}
