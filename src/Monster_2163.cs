/*
 * Boss monster that grabs players, searches a box area for players, and fires bullets locked onto
 * a chosen player. Awake creates a hidden child holding a Monster_PlayerSearchArea.
 * StartSearchPlayer sizes and shows that area, its OnFindPlayer callback sets m_isFoundPlayer and
 * skips the current action, and OnActionEnd hides the area again. SetDamageOne toggles an effect
 * and a flag that turns hits into perfect damage, while the stop-damage parameter turns hits into
 * guarded zero damage. The catch skill switches the controller to NearEnemyCheckCatch at action
 * start and back to MaxHate at action end.
 */
using System.Collections.Generic;
using UnityEngine;

using DamageResult = InGameUtility.DamageResult;

public class Monster_2163 : BossMonster
{
    enum ePlayerSlot
    {
        Player1,
        Player2,
        Player3,
        Player4,
    }

	/// <summary>
	/// Index passed to GetEnemySkillId to find the catch skill.
	/// </summary>
	enum cAttackIdIndex
	{
		/// <summary>捕まえる</summary>
		Catch = 4,
	}

	enum dOneAttackIdIndex
	{
		CatchSuccess = 5,
	}

	private const string PARAMETER_KEY_STOP_DAMAGE = "ParameterKey_StopDamage";
	private const string PARAMETER_KEY_WAIT_IDLE = "ParameterKey_WaitIdle";

	/// <summary>
	/// Effect id created on statusTransform while damage-one is active.
	/// </summary>
	private const int DAMAGE_ONE_EFFECT = 17634;
	private EffectController m_damageOneEffect;
	private Monster_PlayerSearchArea playerSearchArea;

	private string[] execActionObjectName = new string[]{
		"SetTargetable", 
		"SetHitMode",
	"Visible", 
		"SetupRotateSpeed", 
		"SetParameterBoolOrdering", 
	"モンスターパラメータBool設定", 
	};

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

	/// <summary>
	/// Set by the search-area callback and reset by StartSearchPlayer;
	/// SkipCurrentActionBySearchPlayer compares its argument against this value.
	/// </summary>
	private bool m_isFoundPlayer = false;
	/// <summary>
	/// True between SetDamageOne(true) and SetDamageOne(false); while it is true, Damage applies
	/// perfect damage.
	/// </summary>
	private bool m_isPlayingDamageOneSkill;

	protected override void SetupShadow()
	{
		// Searches for shadow nodes under Spine only when no shadows exist yet.
		if (shadows.Count == 0)
		{
			string[] equipSearchNames = new string[]
			{"Spine"};
			SearchShadows(equipSearchNames, myTransform, ref shadows);
		}

		base.SetupShadow(1.6f, false, false);
	}

	protected override void Awake()
	{
		base.Awake();

		// The search area lives on an inactive child of this object and does nothing until
		// StartSearchPlayer activates it.
		GameObject go = new GameObject();
		playerSearchArea = go.AddComponent<Monster_PlayerSearchArea>();
		go.transform.parent = gameObject.transform;
		go.SetActive(false);

		// The flag is set before the skip call, so the skip's match check against true passes.
		playerSearchArea.OnFindPlayer = delegate { 
			m_isFoundPlayer = true; 
			SkipCurrentActionBySearchPlayer(true);
		};
	}

	protected override void Start()
	{
		base.Start();

		SetParameter(PARAMETER_KEY_STOP_DAMAGE, false);
		SetParameter(PARAMETER_KEY_WAIT_IDLE, false);
	}

	
	public void LockOnShoot(object[] args)
    {
        // args[0] is an owner index. In four-player coop it indexes players directly. In other
        // coop, 0 means the current slot and 1 the buddy slot. Outside coop, only 0, the local
        // character, resolves.
        int ownerIndex = (int)args[0];

        Character owner = null;
        if (CoopManager.IsValid() && CoopManager.I.IsCoop)
        {
            if (CoopManager.I.IsCoop4)
            {
                if (InGameManager.I.players.Length > ownerIndex)
                {
                    owner = InGameManager.I.players[ownerIndex];
                }
            }
            else
            {
                if (ownerIndex == 0)
                {
                    owner = InGameManager.I.players[InGameManager.I.CurrentCharacterSlotNo];
                }
                else if (ownerIndex == 1)
                {
                    owner = InGameManager.I.players[CoopManager.I.buddyPlayerSlotNo];
                }
            }

        }
        else
        {
            if (ownerIndex == 0)
            {
                owner = CharacterManager.I.myChara;
            }
        }

        // Summoned characters are not used as owners. For a valid owner, the controller targets
        // that owner and thinks once before the bullets are dropped.
        if (owner != null && owner.SummonsOwner == null)
        {
            controller.targetMode = ControllerBase.TargetMode.OwnerHandling;

            OwnerHandlingTargetObject = owner;
            TargetObject = owner;
            controller.Thinking();

            List<object> newArgs = new List<object>();
            newArgs.AddRange(args);
            // Removes the owner index so the remaining args start with the bullet data.
            newArgs.RemoveAt(0);
            object[] otherargs = newArgs.ToArray();

            MonsterDropBulletOrderingWithPriority(otherargs);
        }

        // Runs even when no owner resolved, putting targeting back on MaxHate and clearing the
        // handled target.
        controller.targetMode = ControllerBase.TargetMode.MaxHate;
        OwnerHandlingTargetObject = null;

    }

	public void SetDamageOne(bool isActive)
	{
        if (isActive)
        {
            // The effect is parented to statusTransform with zero local offset and identity
            // rotation.
            m_damageOneEffect = EffectManager.I.Create(DAMAGE_ONE_EFFECT, statusTransform);
            m_damageOneEffect.Parent = statusTransform;
            m_damageOneEffect.LocalPosition = Vector3.zero;
            m_damageOneEffect.LocalRotation = Quaternion.identity;
            m_isPlayingDamageOneSkill = true;
        }
        else
        {
            EffectManager.I.Destroy(m_damageOneEffect);
            m_damageOneEffect = null;
            m_isPlayingDamageOneSkill = false;
        }
	}

	public void StartSearchPlayer(object[] args)
	{
		m_isFoundPlayer = false;

		// args are the box center, box size, maximum search count and search type; the collider is
		// resized before Setup and activation.
		Vector3 center = (Vector3)args[0];
		Vector3 size = (Vector3)args[1];
		int seachMax = (int)args[2];
		int searchType = (int)args[3];

		playerSearchArea.boxCollider.center = center;
		playerSearchArea.boxCollider.size = size;

		playerSearchArea.Setup(GetTargetCursorTransform(), seachMax, searchType);
		playerSearchArea.gameObject.SetActive(true);
	}

	public void EndSearchPlayer()
	{
		playerSearchArea.gameObject.SetActive(false);
	}

	public override bool IsCatchTarget()
	{
		return IsCatchTarget(0);
	}

	private void SyncLostTargetPosition()
	{
		if (CoopManager.IsSynchronize && CoopManager.I.IsRoomOwner())
		{
			Coop_Model_Position targetPositionData = new Coop_Model_Position();
			targetPositionData.position = myTransform.position;
			targetPositionData.direction = myTransform.rotation.eulerAngles.y;
			targetPositionData.dest_object_id = StageManager.I.GetStageObjectId(this);

			CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(targetPositionData);
		}
	}

	public void SkipCurrentActionBySearchPlayer(bool isFoundPlayer)
	{
		// Continues only when the found flag matches the argument; for example, the callback
		// passes true after setting the flag to true.
		if (m_isFoundPlayer != isFoundPlayer)
		{
			return;
		}

		if (StateContext == null)
		{
			return;
		}

		var state = StateContext.CurrentState as CharacterStateAction;
		if (state != null)
		{
			// Only an action state is skipped, passing 0 to SkipCurrentAction inside a coroutine.
			StartCoroutine(SkipCurrentAction(state, 0));
		}
	}

    public override void OnActionStart(ActionSkillTable.Data skill)
    {
        base.OnActionStart(skill);
        if (skill.skillId == GetEnemySkillId((int)cAttackIdIndex.Catch))
        {
            controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
        }
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
		// Every action end hides the search area and switches off damage-one when it is active.
		EndSearchPlayer();
		if (m_isPlayingDamageOneSkill)
		{
			SetDamageOne(false);
		}

        if (skill.skillId == GetEnemySkillId((int)cAttackIdIndex.Catch))
        {
			controller.targetMode = ControllerBase.TargetMode.MaxHate;
		}

        // Every action end restores the default rotation speed.
        RotateSpeed = GetDefaultRotateSpeed();
    }

    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // Base release handling is skipped when the ending skill is the catch skill.
        if(skill != null)
        {
            int nextSkill = GetEnemySkillId((int)cAttackIdIndex.Catch);
            if (nextSkill == skill.skillId)
            {
                return;
            }
        }

        base.OnActionEndRelease(skill);
    }

	public override int Damage(DamageData damage)
	{
		// Stop-damage takes priority: the hit is marked guarded with zero damage and zero element
		// damage, and damage-one is not applied.
		bool isStopDamage = GetParameter<bool>(PARAMETER_KEY_STOP_DAMAGE);
		if (isStopDamage)
        {
            damage.IsGuard = true;
            damage.DamageValue = 0;
            damage.ElementDamageValue = 0;
        }
        else if(m_isPlayingDamageOneSkill)
        {
			damage.SetPerfect(this);
        }

        return base.Damage(damage);
	}
}
