/*
 * Idle state (ID 21) used while the crab is in the water. Start turns off gravity, sets IsDiving
 * and remembers the start position. Update cycles Idle, Dive, Diving, Appear and back to Idle on
 * one shared timer. After 2 s in Idle it either dives, when the target is more than 6 units away
 * on x, or uses the jump skill, which it also does with no target. Every frame the crab turns to
 * the target, or to 180° yaw without one. Gravity is restored on exit.
 */
using UnityEngine;

public class KingCrabStateIdleWaterDive : CharacterState {

	enum Step : int
	{
		Idle,
		Dive,
		Diving,
		Appear,
	}
	Step step;
	float timer;
	Monster_2000 kcrab;
	Vector3 defaultPos;
	Vector3 startPos, endPos;
	public KingCrabStateIdleWaterDive(Character p) : base(p) {}
	public override int GetID(){ return 21; }

	public override void Start()
	{
		this.owner.IsGravity = false;
		owner.PlayMotionIdle ();
		kcrab = (Monster_2000)owner;
		kcrab.IsDiving = true;
		defaultPos = owner.myTransform.position;
	}


	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		switch (step) {
		case Step.Idle:
			if (timer > 2) {
				if (owner.TargetObject) {
					if (Mathf.Abs (owner.TargetObject.myTransform.position.x - owner.myTransform.position.x) > 6) {
						step = Step.Dive;
						startPos = owner.myTransform.position;
						// The crab sinks 10 units straight down from where it stands.
						endPos = owner.myTransform.position + Vector3.up * -10;
						timer = 0;
					} else {
						kcrab.Skill (Monster_2000.TunamiJumpSkillId);
					}
				} else {
					kcrab.Skill (Monster_2000.TunamiJumpSkillId);
				}
			}
			break;

		case Step.Dive:
			if (timer < 1) {
				// This is an ease-in curve, 1 - cos(t·90°), that goes from 0 to 1 over one second;
				// e.g. at t = 0.5 it gives about 0.29, so the sink speeds up as it goes.
				float val = 1 - Mathf.Cos (timer / 1 * 90 * Mathf.Deg2Rad);
				owner.myTransform.position = Vector3.Lerp (startPos, endPos, val);
			} else {
				step = Step.Diving;
			}
			break;

		case Step.Diving:
			// The Dive step does not reset the timer when it switches, so the timer is already at
			// least 1 here and this test holds on the first Diving frame.
			if (timer >= 0.5f) {
				timer = 0;
				step = Step.Appear;
				// Resurfaces under the target's x (the original x once the target is gone) while
				// keeping the original height and depth.
				float x = owner.TargetObject ? owner.TargetObject.myTransform.position.x : defaultPos.x;
				endPos = new Vector3(x, defaultPos.y, defaultPos.z);
				startPos = endPos + Vector3.up * -10;
				owner.myTransform.position = startPos;
				Singleton<EffectManager>.I.Create(172, endPos, Quaternion.identity);
			}
			break;

		case Step.Appear:
			if (timer < 0.5f) {
				// This is an ease-out curve, sin(t/0.5·90°); e.g. at t = 0.25 it gives about 0.71,
				// so the rise starts fast and slows toward endPos.
				float val = Mathf.Sin (timer / 0.5f * 90 * Mathf.Deg2Rad);
				owner.myTransform.position = Vector3.Lerp (startPos, endPos, val);
			} else {
				// The crab snaps exactly to endPos, because the last lerp frame stops short of 1.
				owner.myTransform.position = endPos;
				timer = 0;
				step = Step.Idle;
			}
			break;
		}

		if (owner.TargetObject) {
			owner.TargetRotate = Util.LookRotation(owner.TargetObject.myTransform.position - owner.myTransform.position);
		} else {
			owner.TargetRotate = Quaternion.Euler (0, 180, 0);
		}

		return this;
	}

	public override void OnExit(IState next_state)
	{
		this.owner.IsGravity = true;
	}

}
