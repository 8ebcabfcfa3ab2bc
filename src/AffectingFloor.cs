/*
 * A damaging floor that hits tracked players at a fixed interval through one attack collision
 * shaped like its own box collider. SetupQuestData stores the attack id from the placement data,
 * Start builds the collision from that id, and Affect delivers it to each affected character's
 * weak point. Flying characters are skipped, and the floor reports that flying is disabled on it.
 */
using UnityEngine;

public class AffectingFloor : AffectingObject
{
	public BoxCollider boxCollider;				//当たり判定を受けるオブジェクトに付けるコリジョン
												//当たり判定を受けるオブジェクトからはみ出してはいけない。
	public AttackCollision attackCollision;		//	atkIdから取ってくる

	protected int atkId = 0;		// 攻撃ID

	protected override void Start() {
		base.Start();
		SetAttackCollision();
	}
	/// <summary>
	/// AttackCollisinの設定
	/// </summary>
	void SetAttackCollision(){
		// If atkId is still 0 or unknown to the attack table, no collision is built and
		// attackCollision stays null.
		if( !AttackTable.Datas.ContainsKey( atkId ) ) { return; }	// GameEditorのバグで、保存してない時にゲームする、と  FalleDarkが表示されてるのに展開されてない、などが起きるのでここで止める

		boxCollider = gameObject.GetComponent<BoxCollider>();
		attackCollision = gameObject.AddComponent<AttackCollision>();
		// Infinite active time keeps the collision usable for the object's whole life, and the box
		// reuses the collider's center and size.
		attackCollision.SetCollisionData(
			float.PositiveInfinity,
			boxCollider.center,
			boxCollider.size,
			GetAttackValueFromGenerateData( 100 ),// ATK)
			100//BLOW
		);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;		// 回避されない攻撃
		// Only the first hit entry of the attack data is used.
		attackCollision.hit = AttackTable.Datas[ atkId ].hitDatas[ 0 ];
	}
	
	/// <summary>
	/// T_generate.Variableから必要な情報を取ってくる
	/// </summary>
	/// <param name="data"></param>
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		// FieldGimmickのデータを使って、AttackObjectのメンバ変数を初期化する
		base.SetupQuestData( data );

		InGameManager.PlacementObject generateData = baseData as InGameManager.PlacementObject;
		if( generateData != null ) {
			if( generateData.generateData != null ) {
				if( generateData.generateData.atkId > 0 ) {
					// A zero or negative id leaves atkId at 0.
					atkId = generateData.generateData.atkId;
				}
			}
		}
	}

	protected override bool IsAffectTarget( TargetParam tParam ) {
		if( tParam == null ) { return false; }	// 0307668

		Character chara = tParam.chara;
		// Adds a flying check to the base conditions.
		if( chara.IsNoDamage || chara.IsSkillPlaying || chara.IsFlying() || chara.IsDead() ) {
			return false;
		}

		return true;
	}

	// 0448965を取り込むとこうなる
	protected override void Affect( TargetParam tParam )
	{
		if( tParam == null ) { return; }
		tParam.chara.BeHurt( tParam.chara.GetWeakPointTransform( null ).gameObject, attackCollision );
	}

	/// <summary>
	/// 飛行状態を無効化するか
	/// </summary>
	/// <returns></returns>
	public override bool IsDisableFlying()
	{
		return true;
	}
}
