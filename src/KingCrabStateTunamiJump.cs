/*
 * Jump state (ID 20) with two modes chosen by the public isDive flag. That flag and moveTime must
 * be set before Start. Dive mode turns off gravity and moves linearly to 2.4 units below event 0's
 * position, at the starting x, while turning to 180° yaw. Return mode moves to just behind the
 * target, or to enemy spawn point 0 when there is none. On arrival, the IsDiving flag makes each
 * mode's shader and effect changes happen once, and the crab goes idle when its animation stops.
 * While active, animation culling is forced to always-animate.
 */
using UnityEngine;

public class KingCrabStateTunamiJump : CharacterState {

	enum Step : int
	{
		Jump,
		ReturnJump
	}
	Step step;

	public bool isDive;
	Vector3 startPos, endPos;
	Quaternion startRotate;

	float timer;
	public float moveTime;

	Monster_2000 kcrab;

	public KingCrabStateTunamiJump(Character p) : base(p) {}
	public override int GetID(){ return 20; }

	public override void Start()
	{
		kcrab = (Monster_2000)owner;
		if (isDive == false) {
			step = Step.ReturnJump;
			startPos = owner.myTransform.position;
			if (owner.TargetObject) {
				// Targeting lands the crab 0.2 units along z from the target's position.
				endPos = owner.TargetObject.myTransform.position + new Vector3(0, 0, 0.2f);
			} else {
				endPos = Singleton<StageManager>.I.GetEnemySpawnPoint (0).myTransform.position;
			}
		} else {
			owner.IsGravity = false;
			step = Step.Jump;
			startPos = owner.myTransform.position;
			endPos = Singleton<StageManager>.I.GetEvent(0).myTransform.position + Vector3.up * -2.4f;
			// Only y and z come from the event point; x stays put, so the crab drops into the
			// water straight where it is.
			endPos.x = startPos.x;
		}
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		startRotate = owner.myTransform.rotation;
	}
	
	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		switch (step) {
		case Step.Jump:
			if (timer <= moveTime) {
				// Movement is linear in timer/moveTime; e.g. with moveTime 2 and timer 0.5 the
				// crab is 25% of the way.
				kcrab.myTransform.position = Vector3.Lerp (startPos, endPos, timer / moveTime);
				kcrab.TargetRotate = Quaternion.Lerp (startRotate, Quaternion.Euler (0, 180, 0), timer / moveTime);
			} else {
				// IsDiving is still false only on the first frame past moveTime. That frame plays
				// the back motion, switches to the stealth shader and snaps to endPos once. Later
				// frames just wait for the animation to end.
				if (kcrab.IsDiving == false) {
					kcrab.PlayTunamiBack ();
					kcrab.baseMaterial.shader = Singleton<CharacterManager>.I.stealthShader;
					kcrab.myTransform.position = endPos;
					kcrab.TargetRotate = Quaternion.Euler (0, 180, 0);
				}
				kcrab.IsDiving = true;
				if (kcrab.animation.isPlaying == false) {
					kcrab.Idle();
					return this;
				}
			}
			break;

		case Step.ReturnJump:
			if (timer < moveTime) {
				kcrab.myTransform.position = Vector3.Lerp (startPos, endPos, timer / moveTime);
			} else {
				// IsDiving is still true only on the first frame of arrival. That frame shakes the
				// camera, restores the outline shader and spawns a 6.2 by 6.2 landing hitbox once.
				// The hitbox is raised 0.5 units and uses the owner's current attack.
				if (kcrab.IsDiving == true) {
					Singleton<StageManager>.I.mainCamera.Shake (new Vector3(0, 0.3f, 0), 0.5f, true);
					kcrab.myTransform.position = endPos;
					kcrab.baseMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
					AttackCollision.CreateAttackBoxCollision(kcrab, kcrab.gameObject, owner.currentAttack, 0, new Vector3(0, 0.5f, 0), new Vector3(6.2f, 1, 6.2f), string.Empty, 0.1f);
				}
				kcrab.IsDiving = false;
				if (kcrab.animation.isPlaying == false) {
					// Gravity is turned back on only in return mode, when the animation has
					// finished.
					kcrab.IsGravity = true;
					kcrab.Idle();
				}
			}
			break;
		}

		return this;
	}

	public override void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}
}
