/*
 * Rolling state for a character: on start it stops movement, sets speed 10 and plays the rolling
 * motion, then after about 0.1 seconds of 3D time calls the owner's Idle.
 */
using UnityEngine;

/// Rolling状態
public class CharacterStateRolling : CharacterState
{
	//ローリングタイム
	private float rollingTime;

	//生成子
	public CharacterStateRolling(Character p)
		: base(p)
	{
	}

	//ID
	public override int GetID()
	{
		return (int)Character.CharacterState.Rolling;
	}

	//開始
	public override void Start()
	{
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 10f;

		owner.PlayMotionRolling();
	}

	//更新
	public override IState Update()
	{
		// Time adds up each update until it reaches 0.1; at 0.05 per frame, the third update calls
		// Idle.
		if (rollingTime < 0.1f) {
			rollingTime += Singleton<TimeManager>.I.DeltaTime3D;
		} else {
			owner.Idle(false);
		
		}

		return this;
	}

	//終了 
	public override void OnExit(IState next_state)
	{

	}
}
