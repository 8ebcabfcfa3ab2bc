/*
 * Boss monster that spawns a pair of part monsters and relays messages to them, takes perfect
 * damage while a parameter is set, and starts untargetable. Start pops the pair at two spawn
 * points through pop-enemy parameter 1 and sets the avoid-instant-death target HP to 1.
 * SendMessageToPartsMonster walks that pair, sets their DisableThinkingEnable flag and rebuilds
 * m_notStopCharacters, which StopAllCharacter then leaves out of the stop. IsStealth reports true
 * whenever the boss is not targetable.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_2166 : BossMonster {
    private static readonly string[] execActionObjectName = new string[]{
        "SetTargetable",
        "PartsMonsterReturnToStage",
        "SetParameterBoolOrdering",
        "即死回避削除",
        "怒り発動",
        "怒り解除",
        "玉を再起動させる",
    };
    private static readonly string ON_MESSAGE_ANGRY_START       = "OnAngryStart";
	private static readonly string ON_MESSAGE_DOWN_START        = "OnDownStart";
	private static readonly string ON_MESSAGE_BACK_TO_PARENT    = "OnBackToParent";
	private static readonly string ON_MESSAGE_RETURN_TO_STAGE = "OnReturnToStage";

    /// <summary>
    /// Start sets this true, so every hit becomes perfect damage until the parameter changes.
    /// </summary>
    private static readonly string key_perfect_damage = "key_perfect_damage";
	/// <summary>
	/// Pop-enemy parameter id used for the paired parts.
	/// </summary>
	private static readonly int key_pair_monsterId    = 1;
    private static readonly string key_first_pair     = "key_first_pair";
	private static readonly string[] pair_spawn_ids = {"100", "101"};

    /// <summary>
    /// Parts that the latest message send left running; the list is rebuilt on each send.
    /// </summary>
    private List<Character> m_notStopCharacters = new List<Character>();


    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

	public override string[] GetSpeedUpMotionNameList()
	{
		// The motions at positions 3 and 4 of the motion list are the ones sped up.
		return new string[]{ GetMotionNameWithMotionList(3), GetMotionNameWithMotionList(4) };
	}

	public override Transform AngryEffectParent
	{
		get { return GetTargetCursorTransform(); }
	}

	protected override void OnStartAngry()
    {
        // The base angry start runs only while behaviourAvoidInstantDeath is null.
        if(behaviourAvoidInstantDeath == null)
        {
            base.OnStartAngry();
        }
    }

    protected override void Start()
    {
        base.Start();
        
		// Targeting, perfect damage and the pair spawn are set up after the base Start.
		SetTargetable(false);
        SetParameter(key_perfect_damage, true);
        SetupPopEnemyParam(key_pair_monsterId, 1);
		SetPopEnemyParamSpawnPoints(key_pair_monsterId, pair_spawn_ids);
		PopEnemyWithPopEnemyParam(key_pair_monsterId);
			
		SetAvoidInstantDeathTargetHp(1);
    }
    
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
	    behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
	}

	public override void PlayMotionIdleStun()
	{
		// Stun, walk and run all fall back to the idle motion.
		PlayMotionIdle ();
	}
	public override void PlayMotionWalk ()
	{
		PlayMotionIdle ();
	}
	public override void PlayMotionRun ()
	{
		PlayMotionIdle ();
	}
	public override void OnAvoidInstantDeath()
    {
        // Avoiding instant death raises the angry-start message instead of base handling.
        OnMessageTrriger(ON_MESSAGE_ANGRY_START);
    }

	public void OnDownStart()
	{
		// OnBackToParent is sent with the flag false, so the parts are recorded as not to be
		// stopped.
		SendMessageToPartsMonster(ON_MESSAGE_BACK_TO_PARENT,false);
		OnMessageTrriger(ON_MESSAGE_DOWN_START);
	}

    private void RemoveAvoidInstantDeath()
    {
        RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
        behaviourAvoidInstantDeath = null;
        HealData healData = new HealData(MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true);
        Heal(healData);
    }

    public override int Damage(DamageData damage)
    {
        if (GetParameter<bool>(key_perfect_damage))
        {
            damage.SetPerfect(this);
			// Perfect hits also use the perfect-damage hit sound.
			damage.HitSE = SoundManager.SE.parfect_damaged;
        }

		return base.Damage(damage);
	}

	private void PartsMonsterReturnToStage()
	{
		// Sent with the flag true, so no part is added to the not-stop list.
		SendMessageToPartsMonster(ON_MESSAGE_RETURN_TO_STAGE,true);
	}

	protected override BulletController ShootImpl(object[] args)
	{
		int skillId = (int)args[0];
		int shotType = (int)args[1];
		float power = (float)args[2];
		float angle = (float)args[3];
		string shootPointNodeName = (string)args[4];
		Vector3 shootPointOffset = (Vector3)args[5];
		float max;
		// Optional args[6] spreads the angle randomly by up to that amount in either direction.
		// For example, angle 30 with max 10 gives an angle between 20 and 40.
		if (args.Length > 6)
		{
			max = (float)args[6];
			angle = Random.Range(angle - max, angle + max);
		}

		BulletController bullet = Shoot(skillId, shotType, power, angle, shootPointNodeName, shootPointOffset);
		return bullet;
	}

	private void SendMessageToPartsMonster(string _message, bool _disableThinkingEnable)
	{
		m_notStopCharacters.Clear();
		PopEnemyParam param = GetPopEnemyParam(key_pair_monsterId);
		if (param != null)
		{
			List<Character> chars = param.GetPopEnemy();
			for(int i = 0, max = Util.Size(chars); i < max; ++i)
			{
				// Only Monster_2167 parts receive the flag and message; other popped characters
				// are skipped.
				Monster_2167 partsMonster = chars[i] as Monster_2167;
				if (partsMonster != null)
				{

					partsMonster.DisableThinkingEnable = _disableThinkingEnable;
					if (!_disableThinkingEnable)
					{
						m_notStopCharacters.Add(partsMonster);		
					}
					partsMonster.OnMessageTrriger(_message);
				}
			}
		}
	}

    public bool IsFirstSummonParts()
    {
        // True only on the first call, because the parameter is set true afterward.
        bool isFirstSummon = !GetParameter<bool>(key_first_pair);
		SetParameter(key_first_pair, true);
		return isFirstSummon;
    }

	/// <summary>
	/// Left empty, so no exclamation mark is shown.
	/// </summary>
	public override void ShowExplamationMark()
	{
		
	}

	public override bool IsStealth()
	{
		return !IsTargetable;
	}

	protected override void StopAllCharacter(float time)
	{
		// The stop timer leaves out the characters collected by the latest message send.
		StopCharacterTimer timer = new StopCharacterTimer(this, true);
		timer.AddNotStopCharacters(m_notStopCharacters);
		StartActionTimer(timer, time);
	}
}
