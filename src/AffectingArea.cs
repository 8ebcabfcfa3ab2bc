/*
 * Applies a configurable area effect to characters inside a trigger volume. A pipe-separated
 * key:value settings string is parsed into a Config that decides who is affected and which visuals
 * to show. On each interval tick, attack collisions are built from an attack table entry to hurt
 * each affected character. Every frame, Update re-evaluates each tracked character's affected flag
 * before the base class runs its damage loop, so visuals switch on or off before damage lands.
 * Character effects are kept as one entry per character, while a single screen overlay belongs to
 * the locally controlled character and follows it when control switches. Enabling subscribes to
 * the controlled-character change event; disabling unsubscribes and drops every tracked character.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 接触することで影響する領域クラス.
/// </summary>
public class AffectingArea : AffectingObject
{
	/// <summary>
	/// 影響対象.
	/// </summary>
	private enum Target
	{
		All = 0,			// 敵味方問わず
		
		Player = 1,			// メインプレイヤーのみ
		
		/// <summary>
		/// By implicit increment these are 2 and 3, matching the integer given to the trg key.
		/// </summary>
		PlayerAndHelper,	// プレイヤーとヘルパーのみ
		
		Enemy,				// Enemyのみ
	}

	/// <summary>
	/// 設定
	/// </summary>
	[Serializable]
	private class Config
	{
		public bool showScreenEffect = false;	// 画面のエフェクトオーバーレイ表示. ガス床に使用
		public int  charaEffectId    = 0;		// キャラクターに付加するエフェクトのAssetID. 毒にかかった様なエフェクト等を表すのに使う
		public int  hitEffectId      = 0;		// キャラクターに接触した時に出すエフェクトのAssetID

		/// <summary>
		/// Copied into the base class's interval in SetupQuestData, so it sets the seconds between
		/// hits for each character.
		/// </summary>
		public float interval = 1f;						// ダメージ間隔
		public Color screenEffectColor = Color.red;		// 画面全体のエフェクトカラー
		public float screenEffectInterval = 1f;			// 画面全体のエフェクトオーバーレイのインターバル(秒)
		public Target target = Target.PlayerAndHelper;	// 影響を受ける対象

		/// <summary>
		/// パッシブでの回避を有効にするか
		/// </summary>
		public bool avoidableByPassive = true;

		/// <summary>
		/// スキルでの回避を有効にするか
		/// </summary>
		public bool avoidableBySkill = true;

		/// <summary>
		/// ステータスのみへのダメージ
		/// </summary>
		public bool isStatusOnly = true;

		/// <summary>
		/// Instances come only from Parse, which starts from these field defaults.
		/// </summary>
		private Config()
		{
		}

		/// <summary>
		/// パース
		/// </summary>
		/// <param name="variable"></param>
		public static Config Parse( string variable )
		{
			// Starting from defaults means a null or empty string yields interval 1, target
			// PlayerAndHelper and all three flags true.
			var res = new Config();
			if( string.IsNullOrEmpty( variable ) ) {
				return res;
			}

			// Pairs are joined by '|' and split on ':', and keys not matched below are ignored.
			// For example "itvl:2|trg:0|stOnly:0" gives a 2-second interval, target All and
			// isStatusOnly false.
			var splitted = variable.Split( '|' );
			foreach( var item in splitted ) {
				var splittedItem = item.Split( ':' );

				switch( splittedItem[ 0 ] ) {
				case "itvl"      : res.interval             = float.Parse( splittedItem[ 1 ] );		// 0401140
					break;

				case "scrEf"     :	// 0x00RRGGBB にして全体得り付近を0x00RRGGBBFFにして返すのがHexToColor. ここでは00000000(アルファ0%)だったら使わないことにしてしまおう
					// The value is read as hex, and zero leaves the screen effect off. For FF0000
					// the shift gives FF000000 and the OR sets the low byte, so HexToColor
					// receives FF0000FF.
					var colorValue = Convert.ToUInt32( splittedItem[ 1 ], 16 );
					if( colorValue != 0 ) {
						res.showScreenEffect     = true;
						res.screenEffectColor    = NGUIMath.HexToColor((colorValue << 8) | 0xFF);	// 0401140
					}
					break;

				case "scrEfItvl" : res.screenEffectInterval = float.Parse( splittedItem[ 1 ] );		// 0401140
					break;

				case "chrEf"     : res.charaEffectId        = int.Parse( splittedItem[ 1 ] );
					break;

				case "hitEf"     : res.hitEffectId          = int.Parse( splittedItem[ 1 ] );
					break;

				// The integer is cast without a range check; a value outside 0 to 3 matches no
				// case in IsAffectTarget, which then returns false for everyone.
				case "trg"       : res.target               = ( Target )int.Parse( splittedItem[ 1 ] );
					break;

				// Any value other than the exact string "0" counts as true, here and for the next
				// two keys.
				case "avdPsv"    : res.avoidableByPassive   = ( splittedItem[ 1 ] != "0" );
					break;

				case "avdSkill"  : res.avoidableBySkill     = ( splittedItem[ 1 ] != "0" );
					break;

				case "stOnly"    : res.isStatusOnly         = ( splittedItem[ 1 ] != "0" );
					break;

				default          : break;
				}
			}
			return res;
		}

		/// <summary>
		/// プレロードするパスを集める
		/// </summary>
		/// <param name="pathList"></param>
		public void CollectPreloadPath( ref List<string> pathList )
		{
			// Zero ids mean no effect and add nothing to the list.
			if( charaEffectId != 0 ) {
				pathList.Add( AssetModel.Effect.GetAssetPath( charaEffectId ) );
			}
			if( hitEffectId != 0 ) {
				pathList.Add( AssetModel.Effect.GetAssetPath( hitEffectId ) );
			}
		}
	}

	[SerializeField]
	Config						m_config;

	/// <summary>
	/// ダメージ情報
	/// T_generate.atkIdから割り出した、T_attack テーブルのデータ
	/// </summary>
	AttackTable.Data			m_attackData;

	/// <summary>
	/// Pairs a tracked character with the character effect currently attached to it.
	/// </summary>
	private class EffectEntry
	{
		public Character			owner;
		public EffectController		effect;
	}

	/// <summary>
	/// エフェクト
	/// </summary>
	readonly List<EffectEntry>	m_effectEntries = new List<EffectEntry>();

	/// <summary>
	/// 画面全体のエフェクト
	/// </summary>
	ScreenEffect_PlaceEffectGasDamage m_screenEffect = null;
	
	/// <summary>
	/// パッシブ回避をできるかどうか
	/// </summary>
	public override bool IsEnabledAvoidAttack {
		get {
			// Without a parsed config, passive avoidance stays allowed.
			return (m_config == null) || m_config.avoidableByPassive;	// 0601000
		}
	}

	/// <summary>
	/// キャラクターを無視すべきもの(trueならキャラクターを無視する)
	/// </summary>
	protected override bool IsIgnoreCharacter {
		get {
			// Returning false lets the base trigger handling track non-player characters such as
			// enemies, not only players.
			return false;
		}
	}

	/// <summary>
	/// 事前に読み込むパスを列挙する
	/// </summary>
	/// <param name="data"></param>
	/// <param name="pathList"></param>
	public static void GetPreLoadAllPaths( InGameManager.PlacementObject data, ref List<string> pathList )
	{
		// Parses the same settings string as SetupQuestData, so the effect assets can be preloaded
		// before the object is set up.
		var config = Config.Parse( data.generateData.variable );
		config.CollectPreloadPath( ref pathList );
	}

	/// <summary>
	/// データ設定
	/// </summary>
	/// <param name="data">FieldGimmickのデータ</param>
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		// FieldGimmickのデータを使って、AttackObjectのメンバ変数を初期化する
		base.SetupQuestData( data );

		// Without generate data the config stays as serialized and no attack data is loaded.
		if( data.generateData == null ) {
			return;
		}

		// ダメージ情報を確保
		if( data.generateData.atkId > 0 ) {
			// Without a positive atkId, m_attackData stays null and Affect returns early, so the
			// area only shows its effects.
			m_attackData = AttackTable.Datas[ data.generateData.atkId ];	// 0322302 
		}

		m_config = Config.Parse( data.generateData.variable );
		m_IntervalTime = m_config.interval;

		// Turning off skill avoidance makes the attack ignore invincible actions.
		isIgnoreInvincibleAction = !( m_config.avoidableBySkill );	// 0601000
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		// Refreshing affected flags before base.Update runs the damage loop makes the effect
		// visuals change in the same frame a character starts or stops qualifying.
		UpdateAffectStatus();

		base.Update();
	}

	/// <summary>
	/// 影響を受けるかどうか(Playerと、Helperかどうか, 死亡してないかはここで見ない) <<< AffectingObject.m_TargetParamsに入れるかどうか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override bool IsAffectTarget( Character chara )
	{
		// 0401140 ダミーキャラは処理しないように変更. static変数の整理も兼ねる
		if( chara.IsPuppet || chara.IsMirror ) {
			return false;
		}

		// Decides list membership only; death and other passing states are checked each frame by
		// the TargetParam overload.
		switch( m_config.target ) {
		case Target.All               : return true;
		case Target.Player            : return CharacterManager.I.myChara == chara;
		case Target.PlayerAndHelper   : return CharacterManager.I.myChara == chara || CharacterManager.I.IsHelper( chara );
		case Target.Enemy             : return chara.IsEnemyWithoutSummon();		// 0401162
		}
		return false;
	}

	/// <summary>
	/// ダメージを与えるかどうか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override bool IsAffectTarget( TargetParam tParam )
	{
		// Unlike the base version, the no-damage and skill-playing states are not checked here.
		Character chara = tParam.chara;
		if( chara.IsDead() || chara.IsResurrection() ) {
			return false;
		}

		// ノーダメージ状態じゃないこと.  メインプレイヤー
		var mayPlayer = chara as Player;
		if( mayPlayer != null ) {
			// A returning or appearing player counts as unaffected, which hides its effects until
			// that state ends.
			if( mayPlayer.IsReturning || mayPlayer.IsAppearing ) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 対象に入ったときの処理
	/// </summary>
	/// <param name="tParam"></param>
	protected override void OnTargetEnter( TargetParam tParam ) {
		// Running the status check at once gives a character that already qualifies its effects on
		// entry, without waiting for the next Update.
		UpdateAffectStatus( tParam );	// 0202410. キャラクターがこの領域に出たり入ったりしたとき、エフェクトの付加と削除を行う
	}

	/// <summary>
	/// 対象から離れたときの処理
	/// </summary>
	/// <param name="tParam"></param>
	protected override void OnTargetLeave( TargetParam tParam ) {
		// By the time this runs the entry is already out of the target list.
		HideCharaEffect( tParam );	// 0202410
		HideScreenEffect( tParam );
	}

	/// <summary>
	/// 対象のステータスが変化した時の処理
	/// </summary>
	/// <param name="tParams"></param>
	protected override void OnAffectStatusChanged( TargetParam tParam )
	{
		if( tParam.affectStatus ) {
			ShowCharaEffect( tParam );
			ShowScreenEffect( tParam );
			// Restarting the timer when a character becomes affected delays its first hit by a
			// full interval: with interval 1, becoming affected at t=5 means the first hit at
			// t>=6.
			ResetTimer( tParam );
		}
		else {
			HideCharaEffect( tParam );
			HideScreenEffect( tParam );
		}
	}

	private void ShowCharaEffect( TargetParam tParam )
	{
		if( m_config.charaEffectId != 0 ) {
			// 既存のエントリを探す
			var entry = m_effectEntries.Find( e => e.owner == tParam.chara );
			if( entry == null ) {
				// 無かったから新規作成
				entry = new EffectEntry() { owner = tParam.chara };
				m_effectEntries.Add( entry );
			}
			CreateCharaEffect( entry, tParam );

		}
	}

	private void ShowScreenEffect( TargetParam tParam )
	{
		// Only the controlled character drives the overlay, and at most one overlay exists at a
		// time.
		if( m_config.showScreenEffect && m_screenEffect == null && tParam.chara == CharacterManager.I.myChara ) {
			CreateScreenEffect();
		}
	}

	private void HideCharaEffect( TargetParam tParam )
	{
		if( m_config.charaEffectId != 0 ) {
			var entry = m_effectEntries.Find( e => e.owner == tParam.chara );
			if( entry != null ) {
				DestroyCharaEffect( entry, tParam );
				// The entry is dropped so the list holds only characters that currently carry an
				// effect.
				m_effectEntries.Remove( entry );
			}
		}
	}

	private void HideScreenEffect( TargetParam tParam )
	{
		if( m_config.showScreenEffect && m_screenEffect != null && tParam.chara == CharacterManager.I.myChara ) {
			DestroyScreenEffect();
		}
	}

	private void OnMyCharaChanged( Character prev, Character next )
	{
		// Keeps the overlay tied to whoever is now controlled: it is kept or created only if the
		// new character is in the target list, regardless of its affected flag.
		if( m_config == null ) { return; }

		// 画面全体の表示がされてなかったら処理しない
		if( !m_config.showScreenEffect ) { return; }

		// 対象外は処理しない
		var targetParam = FindTargetParam( t => t.chara == next );

		// 生成が必要
		if( m_screenEffect == null && targetParam != null ) {
			CreateScreenEffect();
		}
		// 消去が必要
		else if( m_screenEffect != null && targetParam == null ) {
			DestroyScreenEffect();
		}
	}

	private void CreateScreenEffect()
	{
		// The overlay's color and blink period come from the scrEf and scrEfItvl settings.
		m_screenEffect = InGameManager.I.InGameUI.CreateScreenEffect_GasDamage();
		m_screenEffect.SetColorFrame( m_config.screenEffectColor );
		m_screenEffect.Blink( m_config.screenEffectInterval );
	}

	private void DestroyScreenEffect()
	{
		// Clearing the reference lets ShowScreenEffect and OnMyCharaChanged create a new overlay
		// later.
		m_screenEffect.OnCompleteRemove();
		m_screenEffect = null;
	}

	private void CreateCharaEffect( EffectEntry entry, TargetParam tParam )
	{
		// 0530242 エフェクトのCacheID管理. 位置はEffectManagerからとってくる
		entry.effect = EffectManager.I.Create( m_config.charaEffectId, tParam.chara.statusTransform/*石化とかもあるのでStatusを使う*/ );

		// Parenting to statusTransform with zero offset, unit scale and no rotation dependency
		// keeps the effect centred on the character as it moves.
		entry.effect.Parent = tParam.chara.statusTransform;
		entry.effect.LocalPosition = Vector3.zero;
		entry.effect.LocalScale = Vector3.one;
		entry.effect.isDependRotation = false;
	}

	private void DestroyCharaEffect( EffectEntry entry, TargetParam tParam )
	{
		// 0530242 エフェクトのCacheID管理
		EffectManager.I.Destroy( entry.effect, true );	// true = プールにしまうor消去
		entry.effect = null;
	}

	private void PlayHitEffect( Character owner )
	{
		var moveParent = owner.statusTransform/*石化とかもあるからStatusにした*/;

		// 0530242 エフェクトのCacheID管理
		var effect = EffectManager.I.Create( m_config.hitEffectId, moveParent );

		// The hit effect is not stored; setup is skipped when creation returns null.
		if( effect != null ) {
			effect.Parent = moveParent;
			effect.LocalPosition = Vector3.zero;
			effect.LocalScale = Vector3.one;
			effect.isDependRotation = false;
		}
	}

	/// <summary>
	/// 影響させる
	/// </summary>
	protected override void Affect(TargetParam tParam )
	{
		// Nothing happens, not even the hit effect, when no attack data was loaded.
		if( m_attackData == null ) { return; }

		if( m_config.hitEffectId != 0 ) {
			PlayHitEffect( tParam.chara );
		}

		// ダメージ処理へ
		var owner = tParam.chara;
		// One temporary attack collision per hit entry of the attack data, each passed to BeHurt
		// and released right after; an attack with three hit entries hurts the character three
		// times per tick.
		for( int i = 0, iend = m_attackData.hitDatas.Count ; i < iend ; ++i ) {
			// 0400128 - Hit通知専用attackCollisionを作る
			var attackCollision = AttackCollision.CreateAttackBoxCollision( //	<<< 0416410 1020395から。0406614として取ってきた変更は取り込まなくていいらしいので復活させる
					this					// StageObject
					, gameObject			// GameObject
					, m_attackData			// AttackTable.Data
					, i						// _dataNo				(index)
					, Vector3.zero			// _centerOffset		
					, Vector3.zero			// _halfSize			
					, string.Empty			// _effectName			
					, 1f					// _activeColliderTime	
				);

			// Applies the stOnly setting to each collision before it is delivered.
			attackCollision.attack.IsStatusOnly = m_config.isStatusOnly;	// 1021347

			attackCollision.SetupAttacker( this );
			owner.BeHurt( gameObject, attackCollision );
			attackCollision.Release();
		}
	}

	/// <summary>
	/// 有効化
	/// </summary>
	private void OnEnable()
	{
		if( CharacterManager.IsValid() ) {
			// Subscription is skipped when the character manager is not valid.
			CharacterManager.I.OnMyCharaChanged += OnMyCharaChanged;
		}
	}

	/// <summary>
	/// 無効化
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		if( CharacterManager.IsValid() ) {
			CharacterManager.I.OnMyCharaChanged -= OnMyCharaChanged;
		}

		// Walking backwards keeps indices valid as entries are removed; each removal calls
		// OnTargetLeave, which hides that character's effect and, for the controlled character,
		// the overlay.
		for( int i = m_TargetParams.Count - 1 ; i >= 0 ; --i ) {
			RemoveAttackPlayer( i );
		}
	}

	protected override void OnChangeSubWeaponType( Player player, int weaponNo, int weaponLevel ) {
		var t = FindTargetParam( t_ => t_.chara == player );
		if( t != null ) {
			// The character effect is rebuilt after a sub-weapon change, only while affected.
			HideCharaEffect( t );
			// A character that is tracked but not affected keeps no effect after the rebuild.
			if( t.affectStatus ) {
				ShowCharaEffect( t );
			}
		}
	}
}
