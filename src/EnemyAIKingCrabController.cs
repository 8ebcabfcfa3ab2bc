/*
 * Drives the king crab toward its jump skill through the isJump flag. The flag is raised by 10
 * seconds of non-diving time counted in Thinking, by more than 15 hits, or by any bomb hit. While
 * it is set, GetNextSkillId returns Monster_2000.TunamiJumpSkillId. OnActionEnd clears it and
 * resets the timer once that skill ends. The target is always the first valid friend found.
 */
using UnityEngine;

public class EnemyAIKingCrabController : EnemyAIController
{
	public enum Step : int
	{
		Idle,
		Down,
	}

	private bool isJump = false;
	private Monster_2000 kcrab;
	private float jumpTimer = 0f;
	private int damageCount = 0;

	protected override void Start()
	{
		base.Start();

		kcrab = (Monster_2000)this.owner;
	}

	public override bool Thinking()
	{
		if (IsDisableThinking())
		{
			return true;
		}

		this.UpdateSensorInside();
		this.UpdateHate();

		// While a jump is pending, the timer is held at 0 and base thinking is skipped, so no
		// other skill is chosen. Only the target is refreshed.
		if (isJump == true) {
			jumpTimer = 0f;
			this.UpdateTarget( this.ChoiceTarget() );
			return false;
		}
		if (!kcrab.IsDiving) {
			jumpTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (jumpTimer > 10f)
			{
				jumpTimer = 0f;
				isJump = true;
			}
		}

		return base.Thinking();
	}

	protected override StageObject ChoiceTarget()
	{
		if (this.owner.SensorArea == null)
		{
			return null;
		}

		var friends = Singleton<CharacterManager>.I.SearchValidFriends();
		if (friends.Count > 0)
		{
			return friends[0];
		}

		return null;
	}

	public override bool OnNotReachAttack()
	{
		return false;
	}

	public override void OnDamage(DamageData damage)
	{
		//ボムに当たったらダウン。
		Bomb bomb = damage.Attacker as Bomb;
		if (bomb != null) {
			kcrab.KnockDown ();
			this.IsActive = false;
			isJump = true;
		}

		// A bomb hit sets isJump first, so it is not counted. With the > 15 test, the 16th counted
		// hit triggers the jump and the counter restarts at 0.
		if (!isJump) {
			damageCount++;
			if (damageCount > 15)
			{
				damageCount = 0;
				isJump = true;
			}
		}

		base.OnDamage(damage);
	}

	public override void OnActionEnd ( ActionSkillTable.Data endskill)
	{
		base.OnActionEnd(endskill);

		if (endskill.skillId == Monster_2000.TunamiJumpSkillId) {
			isJump = false;
			jumpTimer = 0f;
		}
	}

	public override int GetNextSkillId() {
		if (isJump) {
			return Monster_2000.TunamiJumpSkillId;
		}
		return base.GetNextSkillId();
	}
}
