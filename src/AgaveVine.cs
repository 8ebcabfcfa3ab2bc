/*
 * A short-lived attack object that plays its arm animation with a spawn effect and destroys itself
 * once the animation stops. Start builds a sure-hit collision on its child box collider from
 * HitData and Owner, which must be assigned before Start runs.
 */
using UnityEngine;

public class AgaveVine : PlacementObject
{

	public AttackTable.HitData HitData{get;set;}
	public Character Owner {get;set;}

	BoxCollider boxCollider;
	AttackCollision attackCollision;
	protected override void Start() {
		base.Start();
		boxCollider = myTransform.GetComponentInChildren<BoxCollider>();
		attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(
			float.PositiveInfinity,
			boxCollider.center,
			boxCollider.size,
			GetAttackValueFromGenerateData( 100 )/* ATK*/,
			100/*BLOW*/
		);
		attackCollision.SetupAttacker(Owner);
		attackCollision.attack.IsSurehit = true;	// 回避されない攻撃

		attackCollision.hit = HitData;

		animation.Play( "anm_11002202_arm" );
		Singleton<EffectManager>.I.Create( EffectManager.Effect.SpawnAgaveVine, myTransform );
	}
	protected override void Update ()
	{
		base.Update ();

		if( !animation.isPlaying ) {
			StageManager.I.DestroyObject( this );
		}
	}
}
