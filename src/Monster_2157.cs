/*
 * Boss monster that caps the damage it takes while a barrier flag parameter is set, swaps its
 * defence data when its battle mode changes, and can scan its sensor area at a set interval for
 * characters on other teams that carry the Shock status. Start calls Setup, which subscribes
 * OnParameterChangedImpl to parameter changes and then writes the starting mode,
 * avoid-instant-death HP, clamp limit and barrier flag. OnDestroy removes that subscription.
 * OnParameterChangedImpl passes avoid-instant-death HP and random-seed changes on to the base
 * class. Update calls CheckPenaltyTarget each frame, and a scan that finds targets raises the
 * OnFindPenaltyTarget message.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2157 : BossMonster
{
	/// <summary>
	/// Names the battle mode values stored under PARAM_KEY_BATTLE_MODE; Setup writes 0, which is
	/// Normal.
	/// </summary>
	enum eBattleMode
	{
		/// <summary>通常</summary>
		Normal = 0,
		/// <summary>本気</summary>
		Serious,
	}

	/// <summary>
	/// Index passed to GetEnemySkillId to find the skill that ModeChange uses for the mode-change
	/// state.
	/// </summary>
	enum eAttackIdIndex
	{
		/// <summary>形態変化</summary>
		ChangeMode = 9,
	}

	/// <summary>
	/// Keys into the monster parameter store; GetParameter, SetParameter and OnParameterChangedImpl
	/// must all use the same strings.
	/// </summary>
	private const string PARAM_KEY_BATTLE_MODE = "PK_Mode";
	private const string PARAM_KEY_AVOID_INSTANT_DEATH_HP = "PK_AvoidHp";
	private const string PARAM_KEY_SUMMON_ENEMIES = "PK_SumCount";
	private const string PARAM_KEY_HAS_BARRIER = "PK_HasBarrier";
	private const string PARAM_KEY_CLAMP_DAMAGE = "PK_ClampDamage";
	private const string PARAM_KEY_IS_DOWN = "PK_IsDown";
	private const string PARAM_KEY_IS_SHOW_MARK = "PK_IsShowMark";

    /// <summary>
    /// Countdown in seconds to the next penalty scan. CheckPenaltyTarget subtracts frame time from
    /// it and adds the period back after each scan.
    /// </summary>
    private float m_penaltyCheckInterval;
    /// <summary>
    /// Scan period. Setup sets it to zero, and a zero period turns scanning off.
    /// </summary>
    private float m_penaltyCheckIntervalMax;
    /// <summary>
    /// Holds the result of the latest scan; it is cleared and refilled by each scan instead of
    /// being reallocated.
    /// </summary>
    private List<Character> m_penaltyTargets = new List<Character>();
    /// <summary>
    /// Looked up once in Awake; when the node exists, it replaces the base weak point for every
    /// attacker.
    /// </summary>
    private Transform m_weakPointTrans;

	private static readonly string[] execActionObjectName = new string[] {
		"SetTargetable", 
		"SetHitMode",
	"SetNodeActive", 
		"Visible", 
		"SetupRotateSpeed", 
		"SetupDefenceDataParam", 
	"EndBarrierSafely", 
		"MoveToSpawnPoint",
		"DestroyAngryEffect", 
		"ResumeAngryEffect", 
	"エフェクト再生",
	"エフェクト停止",
	"モンスターパラメータBool設定",
	"モンスターパラメータInt設定",
	};

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    protected override void OnDestroy()
    {
        // Removes the handler that Setup added, so a destroyed object no longer receives parameter
        // callbacks.
        OnParameterChanged -= OnParameterChangedImpl;
        base.OnDestroy();
    }

	protected override void Awake()
	{
		base.Awake();

		m_weakPointTrans = SearchTransform("WeakPoint");
	}

	protected override void Start()
	{
		base.Start();

		Setup();
	}

	protected override void Update()
	{
		base.Update();
		// Runs the timed penalty scan after the base update each frame.
		CheckPenaltyTarget();
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		// Adds the avoid-instant-death behaviour. OnParameterChangedImpl sets its target HP from
		// PK_AvoidHp.
		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
	}

	public override void OnAvoidInstantDeath()
	{
		// Raises the OnAvoidInstantDeath message trigger instead of running base handling.
		OnMessageTrriger("OnAvoidInstantDeath");
	}

	public override void OnModeChange(int id)
	{
		// Once dead, mode changes are ignored so that defence data is no longer switched.
		if (IsDead())
		{
			return;
		}

		SetParameterInt(PARAM_KEY_BATTLE_MODE, id);

		// The defence data entry keyed by the mode id becomes current. Writing PK_AvoidHp as 0
		// reaches SetAvoidInstantDeathTargetHp through OnParameterChangedImpl.
		SetupDefenceDataParam(id);
		SetParameter(PARAM_KEY_AVOID_INSTANT_DEATH_HP, 0);
	}

    public override MonsterTable.Data GetMonsterData()
    {
        // Uses the monster data of the current defence entry, which OnModeChange selects. Falls
        // back to the base data when no entry exists for the current key.
        DefenceDataParam param = GetDefenceDataParam(defenceDataParamCurrentKey);
        if(param != null)
        {
            return param.MonsterData;
        }

        return base.GetMonsterData();
    }

	protected override int CalculateDamage(DamageData damage)
	{
		// While the barrier flag is set, the result is clamped after the base calculation. For
		// example, 900 against a clamp limit of 500 becomes 500, and a negative value becomes 0.
		int value = base.CalculateDamage(damage);
		return GetParameter<bool>(PARAM_KEY_HAS_BARRIER) ? GetClampDamage(value) : value;
	}

	protected override int CalculateElementDamage(DamageData damage)
	{
		int value = base.CalculateElementDamage(damage);
		return GetParameter<bool>(PARAM_KEY_HAS_BARRIER) ? GetClampDamage(value) : value;
	}

	protected override void EvaluateHpRateDamage(DamageData damage)
	{
		if (GetParameter<bool>(PARAM_KEY_HAS_BARRIER))
		{
			// HP-rate damage is clamped before the base class applies it, so the barrier limit
			// also holds for percentage hits.
			damage.HpRateDamageValue = GetClampDamage(damage.HpRateDamageValue);

		}

		base.EvaluateHpRateDamage(damage);
	}

	public override void OnDeadPopedEnemy()
	{
		// Recounts the living summons each time a popped enemy dies and stores the count under
		// PK_SumCount.
		SetParameterInt(PARAM_KEY_SUMMON_ENEMIES, CountSummonEnemies());
	}

	public override StageObject GetHandlingTargetObject()
	{
		return TargetObject;
	}

	public override bool IsCatchTarget()
	{
		return IsCatchTarget(0);
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		if (m_weakPointTrans != null)
		{
			return m_weakPointTrans;
		}

		return base.GetWeakPointTransform(attacker);
	}

	public override void PlayMotionIdle()
	{
		// While the down flag is set, the idle motion is not played, so the current pose is not
		// replaced.
		if (GetParameter<bool>(PARAM_KEY_IS_DOWN))
		{
			return;
		}

		base.PlayMotionIdle();
	}

	public override void PlayMotionIdleStun()
	{
		if (GetParameter<bool>(PARAM_KEY_IS_DOWN))
		{
			return;
		}

		base.PlayMotionIdleStun();
	}

	public override void ShowExplamationMark()
	{
		// The exclamation mark appears only while PK_IsShowMark is true.
		if (GetParameter<bool>(PARAM_KEY_IS_SHOW_MARK))
		{
			base.ShowExplamationMark();
		}
	}

	public override void SetTargetMode(int mode)
	{
		if (controller != null)
		{
			// The raw int is cast straight to a TargetMode; the call does nothing when there is no
			// controller.
			controller.targetMode = (ControllerBase.TargetMode)(mode);
		}
	}

	protected override void PlayEffectAction(object[] args)
	{
		// Trailing args are optional. Missing rotation is zero, missing scale is one, and missing
		// depend flags default to true. For example, a three-element array gives no rotation, unit
		// scale and all three flags true.
		int id = (int)args[0];
		string nodeName = (string)args[1];
		Vector3 localPosition = (Vector3)args[2];
		Vector3 localEulerAngle = args.Length <= 3 ? Vector3.zero : (Vector3)args[3];
		Vector3 localScale = args.Length <= 4 ? Vector3.one : (Vector3)args[4];
		bool isDependPosition = args.Length <= 5 || (bool)args[5];
		bool isDependRotation = args.Length <= 6 || (bool)args[6];
		bool isDependScale = args.Length <= 7 || (bool)args[7];

		// After the depend flags are set, the position is written to the effect again along with
		// rotation and scale; a null effect is left alone.
		EffectController effect = ((Character)this).PlayEffect(id, nodeName, localPosition);
		if (effect != null)
		{
			effect.isDependPosition = isDependPosition;
			effect.isDependRotation = isDependRotation;
			effect.isDependScale = isDependScale;

			effect.LocalPosition = localPosition;
			effect.LocalRotation = Quaternion.Euler(localEulerAngle);
			effect.LocalScale = localScale;
		}
	}

    private void Setup()
    {
		// Subscribed before the parameters below are written, so their change events reach
		// OnParameterChangedImpl.
		OnParameterChanged += OnParameterChangedImpl;
		// Both values start at zero, which leaves penalty scanning off.
		m_penaltyCheckInterval = m_penaltyCheckIntervalMax = 0f;

		if (controller != null)
		{
			// Keeps the controller's starting target mode in tempTargetMode.
			tempTargetMode = controller.targetMode;
		}

		// Starting state: mode 0, avoid-instant-death HP 1, clamp limit equal to the barrier life,
		// and barrier on.
		SetParameter(PARAM_KEY_BATTLE_MODE, 0);
		SetParameter(PARAM_KEY_AVOID_INSTANT_DEATH_HP,1);
		SetParameter(PARAM_KEY_CLAMP_DAMAGE, GetMonsterBarrierLife());
		SetParameter(PARAM_KEY_HAS_BARRIER, true);
    }

	private void SetupRandom()
	{
		int seed = Random.Range(0, int.MaxValue - 1);
		InitRandom(seed);
		SetRandomSeedParameter(seed);
	}

	private void OnParameterChangedImpl(string key, object value)
	{
		// Only these two keys cause side effects here; any other key falls through the switch.
		switch (key)
		{
			case PARAM_KEY_AVOID_INSTANT_DEATH_HP:
				{
					SetAvoidInstantDeathTargetHp((int)value);
				}
				break;
			case ParameterKey_RandomSeed:
				{
					int seed = (int)value;
					// Reinitialises the random generator from the seed carried in the parameter.
					InitRandom(seed);
				}
				break;
		}
	}

	public void ModeChange(int mode)
    {
        // Returns early when dead or already in the requested mode, so a repeated request does not
        // restart the transition.
        if (IsDead() || GetParameter<int>(PARAM_KEY_BATTLE_MODE) == mode)
        {
            return;
        }

        int skillId = GetEnemySkillId((int)eAttackIdIndex.ChangeMode);
        // A non-positive skill id means no mode-change skill was found, so the mode stays as it
        // is.
        if (skillId <= 0)
        {
            return;
        }
	
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, skillId);

		// Replaces the current state with a mode-change state that carries the target mode and
		// skill id.
		StateContext.SetState(state);
    }

	private void SetupDefenceDataParam(int id)
	{
		// The key equals the id, so both the defence data slot and the current key follow the mode
		// id.
		int key = id;
		SetupDefenceDataParam(id, key);
		SetDefenceDataParamCurrentKey(id);
	}

	private void HealHpMax()
	{
        Heal(new HealData(MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true));
    }

	private int CountSummonEnemies()
	{
		// Counts living enemies other than this monster. When GroupID is not -1, only enemies
		// whose stage data group matches it are counted. For example, with GroupID 2, living
		// enemies in groups 2, 2 and 3 give a count of 2.
		int count = 0;

		var enemies = CharacterManager.I.GetEnemies(false);
		for (int i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            if (enemy == this || enemy.IsDead())
            {
                continue;
            }

            if (GroupID != -1 && (enemy.stageEnemyData == null || enemy.stageEnemyData.data.group != GroupID))
            {
                continue;
            }

            ++count;
        }

		return count;
	}

	private int GetClampDamage(int value)
	{
		// Bounds damage to the range 0 to PK_ClampDamage.
		return Mathf.Clamp(value, 0, GetParameter<int>(PARAM_KEY_CLAMP_DAMAGE));
	}

	private void SetPenaltyCheckIntervalMax(float interval)
	{
		m_penaltyCheckIntervalMax = interval;
	}

	private void CheckPenaltyTarget()
	{
		// Scanning is off when there is no sensor area or when the period is zero.
		if (SensorArea == null)
		{
			return;
		}
		if (m_penaltyCheckIntervalMax == 0f)
		{
			return;
		}

        // The period is added back rather than assigned, so overshoot carries over. For example,
        // with a period of 1.0, a countdown that reaches -0.1 restarts at 0.9.
        m_penaltyCheckInterval -= TimeManager.I.DeltaTime3D;
		if (m_penaltyCheckInterval > 0f)
		{
			return;
		}

        m_penaltyTargets.Clear();
		// Keeps only Character instances that are not the owner, are not on the owner's team, and
		// have a Shock status.
		SensorArea.GetCharactersInside(ref m_penaltyTargets, (owner,chara)=>
        {
            var c = chara as Character;
            if (c == null)
            {
                return false;
            }
            if (c.gameObject == owner.gameObject || c.TeamID == owner.TeamID || c.GetStatus(Refer.Status.Shock) == null)
            {
                return false;
            }
            return true;
        });

		if (m_penaltyTargets.Count > 0)
		{
			OnMessageTrriger("OnFindPenaltyTarget");
		}

        m_penaltyCheckInterval += m_penaltyCheckIntervalMax;
    }

	private void UpdatePenaltyTarget()
	{
        if (m_penaltyTargets.Count == 0)
        {
            return;
        }

        if (m_penaltyTargets.Count > 1)
        {
            m_penaltyTargets.Sort(delegate(Character a, Character b)
            {
                float dist0 = (myTransform.position - a.myTransform.position).sqrMagnitude;
                float dist1 = (myTransform.position - b.myTransform.position).sqrMagnitude;

                return dist0.CompareTo(dist1);
            });
        }

        if (m_penaltyTargets[0] != TargetObject)
        {
            SetTargetObject(m_penaltyTargets[0]);
        }
	}
}
