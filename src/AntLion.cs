/*
 * A breakable trap that launches players who touch it while its paired quicksand is attracting.
 * Trigger stay collects eligible players. Each Update copies the quicksand's attract flag,
 * switches targeting and animation, then hurts every collected player with the first hit of the
 * attack data and starts a timed push. Active pushes live in BlastData entries that advance every
 * frame and are dropped when their time runs out. A player with an active push is not collected
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class AntLion : BreakableObjectBase
{
    private UnityEngine.Vector3 pos;

    private AttackTable.Data attackData;
    private List<Player> hitPlayers = new List<Player>();
    private List<BlastData> blastedPlayers = new List<BlastData>();

    private bool isPlayerInside = false;

    private QuickSand correspondedQuickSand = null;

    private const float BlastPowerMin = 1.8f;
    private const float BlastPowerMax = 3.0f;
    private const float BlastPowerValue = 3.0f;

    private const float BlastTime = 0.55f;

    /// <summary>
    /// Compared against the squared distance, so a player within about 0.55 units of pos is pushed
    /// along its own forward direction instead.
    /// </summary>
    private const float HitDistThreshold = 0.3f;

    private class BlastData
    {
        private Player blastedPlayer;
        private UnityEngine.Vector3 blastVector;
        private float blastTimer;

        public BlastData()
        {
        }

        public void SetBlastData(Player p, UnityEngine.Vector3 v)
        {
            blastedPlayer = p;
            blastVector = v;
            blastTimer = 0.0f;
        }

        public void UpdateBlastPlayer()
        {
            blastTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if( blastTimer <= BlastTime )
            {
                // The push velocity is rewritten every frame for up to 0.55 seconds; frames spent
                // down are not pushed but still use up time.
                if( blastedPlayer.StateContext.CurrentState is CharacterStateDown ) { return; }	// ダウン中は吹っ飛ばないようにする 00052470
                blastedPlayer.PushVelocity = blastVector;
            }
        }

        public bool DoesFinishBlasting()
        {
            // The comparison is strict, so a frame where the timer exactly equals BlastTime still
            // pushes.
            return blastTimer > BlastTime;
        }

        public bool IsPlayerMatch(Player p)
        {
            return blastedPlayer == p;
        }
    }

    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        // FieldGimmickのデータを使って、AntLionのメンバ変数を初期化する
        base.SetupQuestData( data );

        InGameManager.PlacementObject generateData = baseData as InGameManager.PlacementObject;
		if( generateData == null ) { return; }
        if( generateData.generateData == null )	{ return; }
		int atkId = generateData.generateData.atkId;

		// With no matching attack id, attackData stays null.
		if( !AttackTable.Datas.ContainsKey(atkId) ) { return; }

		attackData  = AttackTable.Datas[atkId];
    }

	protected override void Start()
	{
		base.Start();

        // Cached once at start; the blast direction is measured from this position.
        pos = transform.localPosition;

        SetCorrespondedQuickSand();

        isPlayerInside = false;
	}

    protected override void Update()
    {
        base.Update();

        if(correspondedQuickSand != null)
        {
            // Without a paired quicksand, isPlayerInside stays false, so the trap is never
            // targetable or attackable.
            isPlayerInside = correspondedQuickSand.IsPlayerAttracted;
        }


        SetToHitAttackable();
        UpdateAnimation();

        // Players collected by OnTriggerStay are handled once here and the list is cleared, so
        // each contact yields one blast.
        foreach (Player p in hitPlayers)
        {
                BlastPlayer(p);
        }
        hitPlayers.Clear();

        int i = 0;
        // A manual index loop lets an entry be removed without skipping the next one.
        while( i < blastedPlayers.Count )
        {
            blastedPlayers[i].UpdateBlastPlayer();
            if (blastedPlayers[i].DoesFinishBlasting())
            {
                blastedPlayers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// 攻撃判定のオン/オフの切り替え
    /// </summary>
    private void SetToHitAttackable()
    {
        IsTargetable = isPlayerInside;
        IsAttackable = isPlayerInside;
        //チェックボックスで、isTargetableがfalseに上書きされている状態でも、
        //このスクリプト類だけはオン/オフの切り替えを制御できます。
        //今回はそれが適切だと思われるのでこのままはなします。
    }

    /// <summary>
    /// アニメーションの切り替え
    /// </summary>
    private void UpdateAnimation()
    {
        if (animator == null)
        {
            return;
        }

        if (isPlayerInside)
        {
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // Only the Hide state is moved to Appear; other states are left to the animator.
            if (stateInfo.IsName("Base Layer.Hide"))
            {
                animator.Play("Base Layer.Appear");
            }


        }
        else
        {
            // Only the Attract state is sent back to Hide.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Attract"))
            {
                animator.Play("Base Layer.Hide");
            }
        }
    }

    protected void OnTriggerStay(Collider collider)
    {
        // Contacts count only while the stage is in its in-game state.
        if (StageManager.I.StateContext.CurrentState.GetID() != (int)STAGE_STATE.INGAME)
        {
            return;
        }

        //プレイヤーかどうか
        Player player = collider.gameObject.GetComponent<Player>();
        if (player == null)
        {
            return;
        }

        if( !player.controller.enabled ) {
            return;
        }
        if (player.IsNoDamage)
        {
            return;
        }
        if (player.IsSkillPlaying)
        {
            return;
        }
        // A player still being pushed cannot be hit again until its blast ends.
        if ( IsContainedBlastedPlayer( player ) )
        {
            return;
        }

        if (Singleton<CoopManager>.I.IsCoop && player.controller is NetworkController)   // HACK:リモートプレイヤーを吹き飛ばしたらゲームオーバーになるため応急処置
        {
            return;
        }

        // While hidden the trap catches no one.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Hide"))
        {
            return;
        }

        // Several stay calls in one frame add the player only once.
        if (!hitPlayers.Contains(player))
        {
            hitPlayers.Add(player);
        }
    }

    protected override void SetupItems()
    {
          
    }

    // 破壊時エフェクト再生
    public override void PlayBreakEffect()
    {
    }

    public override void PlayBreakSE()
    {
    }

    public override void Death()
    {
        // The animation is frozen where it is rather than reset.
        animator.speed = 0;
        if(correspondedQuickSand != null)
        {
            correspondedQuickSand.StopAnimation();
        }
        base.Death();
    }

    private void SetCorrespondedQuickSand()
    {
        List<StageEvent> eventObjects = Singleton<StageManager>.I.SearchEvents(EventID);
        if( eventObjects == null ) { return; }
        // Pairing requires exactly two events sharing EventID; the first one with a QuickSand
        // component is used.
        if( eventObjects.Count != 2 ) { return; }
        foreach ( StageEvent evObj in eventObjects )
        {
            QuickSand quickSand = evObj.gameObject.GetComponent<QuickSand>();
            if (quickSand != null)
            {
                correspondedQuickSand = quickSand;
                break;
            }
        }
    }

    private bool IsContainedBlastedPlayer(Player p)
    {
        foreach (BlastData bd in blastedPlayers)
        {
            if ( bd.IsPlayerMatch(p) )
            {
                return true;
            }
        }
        return false;
    }

    private void BlastPlayer(Player player)
    {

        BlastData bd = CreateBlastData(player);
        // Registered before the hit, so the player is excluded from further contacts at once.
        blastedPlayers.Add(bd);

        //攻撃判定
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
			this					// StageObject
			, gameObject			// GameObject
			, attackData			// AttackTable.Data
			, 0						// _dataNo				(index)
			, Vector3.zero			// _centerOffset		
			, Vector3.zero			// _halfSize			
			, string.Empty			// _effectName			
			, 0.1f					// _activeColliderTime	
		);
		player.BeHurt(gameObject, ac);
        
        if (animator != null)
        {
            animator.Play("Base Layer.Attack");
        }
    }

    private BlastData CreateBlastData(Player player)
    {
        //吹っ飛ばされる力をランダムに決める
        float power = Random.Range(BlastPowerMin, BlastPowerMax);

        //player位置から蟻地獄中心の差分(方向はあるが、大きさは無視)
        Vector3 diff = (player.GetCenterPosition() - pos);

        float sqrL = diff.sqrMagnitude;
        Vector3 ch = (sqrL < HitDistThreshold) ? (player.transform.forward.normalized) : (player.GetCenterPosition() - pos).normalized;

        float tmpTx = Mathf.Abs(power / ch.x);
        float tmpTz = Mathf.Abs(power / ch.z);
        Vector3 tmpBlastVector = ch * Mathf.Min(tmpTx, tmpTz);
        // The final vector keeps the horizontal direction with a fixed upward 1; for
        // ch=(0.6,0,0.8) it becomes (0.6,1,0.8), scaled below to (1.8,3,2.4).
        tmpBlastVector = new UnityEngine.Vector3(ch.x, 1.0f, ch.z);

        BlastData blastData = new BlastData();
        blastData.SetBlastData(player, tmpBlastVector * BlastPowerValue );   //BlastPowerValue倍する理由は、吹っ飛びが若干弱いから

        return blastData;
    }
}
