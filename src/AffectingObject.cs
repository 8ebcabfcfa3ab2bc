/*
 * Base for placed objects that repeatedly affect characters touching them. Trigger enter and exit
 * on the CharacterPusher layer add and remove TargetParam entries, each holding its own timer.
 * Update then runs Attack, which drops stale entries and calls Affect on each qualifying entry
 * once its interval has elapsed. Subclasses plug in through the virtual filters, Affect, and the
 * enter, leave and status-changed callbacks. Tracked players are subscribed to sub-weapon change
 * events only while they are in the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 何かを影響を与えるオブジェクトの基底クラス. ダメージ間隔(m_IntervalTime)が指定されている時はそれ間隔でダメージを与えます
/// PlayerとCharacterPusherLayerが触れた時に、AffectingObject.OnTriggerEnter()が呼ばれます。
/// </summary>
public class AffectingObject : PlacementObject
{
	[SerializeField]
	protected List<TargetParam>		m_TargetParams = new List<TargetParam>();

	/// <summary>
	/// ダメージ間隔の情報
	/// </summary>
	protected float m_IntervalTime = 1;

	[Serializable]
	public class TargetParam
	{
		public Character	chara;
		/// <summary>
		/// Set only when the character is a Player, otherwise null.
		/// </summary>
		public readonly Player player;			// 0620584 Playerならこっちも入れておけばGetComponentしないですむ

		public float attackStartTime = 0;			// それぞれが、複数のTriggerを持っているため、ダメージを与える間隔を個々人で持つ必要がある

		/// <summary>
		/// Changed only through UpdateAffectStatus, which raises OnAffectStatusChanged on each
		/// change.
		/// </summary>
		public bool affectStatus = false;		// 影響を受けている/いない

		public TargetParam( Character c, float t ) {
			var mayPlayer = c as Player;
			chara = c;
			player = mayPlayer;	// 0620584
			attackStartTime = t;
		}
	}

	protected TargetParam FindTargetParam( Predicate<TargetParam> match )
	{
		return m_TargetParams.Find( match );
	}

	/// <summary>
	/// キャラクターを無視すべきもの(trueならキャラクターを無視する)
	/// </summary>
	protected virtual bool IsIgnoreCharacter {
		get { return true; }
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();

		Attack();
	}

	protected void UpdateAffectStatus()
	{
		for( int i = 0, iend = m_TargetParams.Count ; i < iend ; ++i ) {
			UpdateAffectStatus( m_TargetParams[ i ] );
		}
	}

	protected void UpdateAffectStatus( TargetParam tParam )
	{
		var prevStatus = tParam.affectStatus;
		// New entries start false, so the first true result counts as a change.
		tParam.affectStatus = IsAffectTarget( tParam );

		if( prevStatus != tParam.affectStatus ) {
			OnAffectStatusChanged( tParam );
		}
	}

	/// <summary>
	/// 影響を与えます
	/// </summary>
	protected virtual void Attack()
	{
		// ダメージをキャラが受けているかを見る
		for( int i = 0 ; i < m_TargetParams.Count ; ) {
			// The index advances only when no entry was removed, since a removal shifts the next
			// entry into slot i.
			var tParam = m_TargetParams[ i ];
			var chara = tParam.chara;

			if( TryRemoveChara( i, tParam ) ) {
				// nothing to do
			}
			else {
				++i;
				// With m_IntervalTime 1 and an entry added at t=10, the gap is 0 at entry, so the
				// first hit comes on the first frame at or after t=11.
				if( Time.time - GetAttackStartTime( chara ) < m_IntervalTime ) { continue; }	// ダメージ間隔内は処理しない

				if( !IsAffectTarget( tParam ) ) {
					// Characters that fail the check stay listed and keep their old timer, so they
					// are hit as soon as they qualify again.
					ThroughAttackPlayer( tParam );
				}
				else {
					Affect( tParam );

					// ダメージ処理が生じた度に、攻撃までの間隔も再設定
					SetAttackStartTime( chara );
				}
			}
		}
	}

	/// <summary>
	/// プレーヤーを除去してもよいかどうか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns>除去したならtrue</returns>
	private bool TryRemoveChara( int idx, TargetParam tParam )
	{
		if( tParam == null ) { return false; }
		if( tParam.chara == null || !tParam.chara.gameObject.activeInHierarchy || ( tParam.player != null && tParam.player.IsReturning ) ) {	// 1031341
			RemoveAttackPlayer( idx );
			return true;
		}
		return false;
	}

	/// <summary>
	/// 影響を受けるかどうか(Playerと、Helperかどうか, 死亡してないかはここで見ない) <<< AffectingObject.m_TargetParamsに入れるかどうか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected virtual bool IsAffectTarget( Character chara )
	{
		// The base version accepts every character; the TargetParam overload decides eligibility
		// each frame.
		return true;
	}

	protected virtual bool IsAffectTarget( TargetParam tParam )
	{
		if( tParam == null ) { return false; }	// 0307668

		Character chara = tParam.chara;
		if( chara.IsNoDamage || chara.IsSkillPlaying || chara.IsDead() ) {
			return false;
		}
		return true;
	}

	protected virtual void Affect( TargetParam tParam )
	{
	}

	/// <summary>
	/// 対象に入ったときの処理
	/// </summary>
	/// <param name="tParam"></param>
	protected virtual void OnTargetEnter( TargetParam tParam ) {
	}

	/// <summary>
	/// 対象から離れたときの処理
	/// </summary>
	/// <param name="tParam"></param>
	protected virtual void OnTargetLeave( TargetParam tParam ) {
	}

	/// <summary>
	/// 対象のステータスが変化した時の処理
	/// </summary>
	/// <param name="tParams"></param>
	protected virtual void OnAffectStatusChanged( TargetParam tParam ) {
	}

	/// <summary>
	/// 何かがPlayer と触れた時の挙動
	/// </summary>
	/// <param name="collider">接触したコライダー(GameObject)</param>
	protected override void OnTriggerEnter( Collider collider )
	{
		base.OnTriggerEnter( collider );

		// PlayerのColliderが触れるのはCharacterPusherLayerに設定されてる子供のコライダー
		if( collider.gameObject.layer == LayerMask.NameToLayer( "CharacterPusher" ) ) {
			CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
			if( listener != null && listener.parentChara != null ) {
				var chara = listener.parentChara;

				// 対象外のものは処理しない
				if( !IsAffectTarget( chara ) ) {
					return;
				}

				// With the base value true, only Player characters are tracked.
				if( IsIgnoreCharacter ) {
					var player = chara as Player;
					if( player == null ) { return; }
				}

				AddAttackPlayer( chara );

				// Runs the damage loop at once; because the new timer starts at the current time,
				// no hit happens yet unless the interval is zero or less.
				Attack();
			}
		}
	}

	/// <summary>
	/// 離れたものを対象から外す
	/// </summary>
	/// <param name="collider"></param>
	private void OnTriggerExit( Collider collider )
	{
		// PlayerのColliderが触れるのはCharacterPusherLayerに設定されてる子供のコライダー
		if( collider.gameObject.layer == LayerMask.NameToLayer( "CharacterPusher" ) ) {
			CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
			if( listener != null && listener.parentChara != null ) {
				var chara = listener.parentChara;

				// キャラをスキップするようになっていて、Playerじゃないなら何もしない
				if( IsIgnoreCharacter ) {
					Player player = chara as Player;
					if( player == null ) { return; }
				}

				// Removes only the first match; AddAttackPlayer keeps each character listed once.
				for( int i = 0 ; i < m_TargetParams.Count ; ++i ) {
					var c = m_TargetParams[ i ].chara;
					if( c == chara ) {
						RemoveAttackPlayer( i );
						return;
					}
				}
			}
		}
	}

	// ダメージ
	public float GetAttackStartTime( Character c ) {
		// Returns 0 when the character is not tracked; with several matches the last one wins.
		float time = 0;
		for( int i = 0 ; i < m_TargetParams.Count ; ++i ) {
			var tParam = m_TargetParams[ i ];
			if( tParam.chara == c ) {
				time = tParam.attackStartTime;
			}
		}
		return time;
	}

	public void SetAttackStartTime( Character c ) {
		for( int i = 0 ; i < m_TargetParams.Count ; ++i ) {
			var tParam = m_TargetParams[ i ];
			if( tParam.chara == c ) {
				ResetTimer( tParam );
				return;
			}
		}
	}

	protected void ResetTimer( TargetParam tParam ) {
		tParam.attackStartTime = Time.time;
	}

	protected virtual bool AddAttackPlayer( Character c ) {
		// あったら処理しない
		for( int i = 0 ; i < m_TargetParams.Count ; ++i ) {
			var tParam = m_TargetParams[ i ];
			if( tParam.chara == c ) {
				return false;
			}
		}

		var newParam = new TargetParam( c, Time.time );
		if( newParam.player != null ) {
			// Removing the handler before adding it keeps a single subscription even if one was
			// left over.
			newParam.player.OnChangeSubWeaponType -= OnChangeSubWeaponType;
			newParam.player.OnChangeSubWeaponType += OnChangeSubWeaponType;
		}

		m_TargetParams.Add( newParam );
		OnTargetEnter( newParam );
		return true;
	}

	protected virtual void RemoveAttackPlayer( int index ) {
		var t = m_TargetParams[ index ];
		if( t != null && t.player != null ) {
			t.player.OnChangeSubWeaponType -= OnChangeSubWeaponType;	// null check 要らない
		}
		// The entry is removed before OnTargetLeave runs, so the callback sees the list without
		// it.
		m_TargetParams.RemoveAt( index );
		OnTargetLeave( t );
	}

	protected virtual void ThroughAttackPlayer( TargetParam tParam ) {
		// Playerなら通過する。OnTrigerExitで削除
	}

	protected virtual void OnChangeSubWeaponType( 
		Player player
		, int weaponNo
		, int weaponLevel
	) {}
}
