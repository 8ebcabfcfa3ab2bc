/// <summary>
/// A passive skill the character has; Category holds a Refer.PassiveSkillCategory value.
/// </summary>
public class PassiveSkill
{
	public int Category;

	public PassiveSkill(Refer.PassiveSkillCategory category)
	{
		this.Category = (int)category;
	}
}
