/*
 * Passive skill categories; Jobs.Player looks up each one, NONE included.
 */
namespace Refer
{
	public enum PassiveSkillCategory
	{
		NONE,
		HP_UP,
		ATTACK_UP,
		DEFENSE_UP,
	}
}
