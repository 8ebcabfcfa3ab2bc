using UnityEngine;

/// <summary>
/// The player's shield state.
/// </summary>
public partial class Player
{
	public enum ShieldType
	{
		NONE,
		ADV_LANCER_GUARD,
	}

	public ShieldType m_shieldType = ShieldType.NONE;
	public int m_shieldLevel;

	public bool IsShieldBreak;
	public float ShieldBreakTime;

	/// <summary>
	/// Called once when a shield break ends.
	/// </summary>
	public System.Action onRecoveryShieldBreak;

	/// <summary>
	/// The effect shown while the shield is broken.
	/// </summary>
	[System.NonSerialized]
	public EffectController m_DisableGurdEffect;

	public void ChangeShieldLevel(int level)
	{
		m_shieldLevel = level;
	}
}
