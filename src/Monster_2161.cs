/*
 * Boss monster with an avoid-instant-death behaviour whose HP rate comes from a parameter; its
 * hits turn into perfect damage while a one-damage flag is set. Start subscribes
 * OnParameterChangedImpl and then writes a rate of 50, which the handler passes to
 * SetAvoidInstantDeathTargetHpRate. OnDestroy unsubscribes. Each action end clears the one-damage
 * flag, and some bow charge attacks raise a message trigger.
 */
using UnityEngine;

public class Monster_2161 : BossMonster
{
	private const string PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE = "PK_AvoidHpRate";
	private const string PARAM_KEY_ONE_DAMAGE = "PK_OneDamage";

	private const int AVOID_INSTANT_DEATH_HP_RATE = 50;

	private static readonly string[] execActionObjectName = new string[] {
		"SetTargetable", 
		"SetHitMode",
	"SetNodeActive", 
		"Visible", 
		"SetupRotateSpeed", 
		"SetupDefenceDataParam", 
	"EndBarrierSafely", 
	"エフェクト再生",
	"エフェクト停止",
	"モンスターパラメータBool設定",
	"モンスターパラメータInt設定",
	};

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

	protected override void Start()
	{
		base.Start();

		// Subscribed before the rate is written, so the first rate reaches the handler.
		OnParameterChanged += OnParameterChangedImpl;

		SetParameterInt(PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE, AVOID_INSTANT_DEATH_HP_RATE);
	}

    protected override void OnDestroy()
    {
        OnParameterChanged -= OnParameterChangedImpl;
        base.OnDestroy();
    }

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
	}

	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger("OnAvoidInstantDeath");
	}

    

	public override int[] GetBarrierEffectIds()
	{
		// Returns a new array of three effect ids on every call.
		return new int[] { 1950, 1951, 1952, };
	}

	public override int Damage(DamageData damage)
	{
        // SetPerfect is applied to the hit before the base damage path runs.
        if (GetParameter<bool>(PARAM_KEY_ONE_DAMAGE))
        {
            damage.SetPerfect(this);
        }

		return base.Damage(damage);
	}

    protected override void OnDamageReaction(DamageData damage)
    {
        base.OnDamageReaction(damage);
        var chara = damage.Attacker as Character;
        // Only a style-job character with a bow equipped, hitting with a ChargeAttack4 or
        // ChargeAttack5 special action skill, raises OnDamageSkillBurstArrow.
        if(chara != null && chara.IsStyleJob() && chara.EquipWeapon != null && chara.EquipWeapon.type == Refer.WeaponType.Bow)
        {
            if(InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.ChargeAttack4) 
                || InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.ChargeAttack5))
            {
                OnMessageTrriger("OnDamageSkillBurstArrow");
            }
        }

    }
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Clearing the flag here means one-damage lasts at most until the current action ends.
        SetParameter(PARAM_KEY_ONE_DAMAGE, false);
    }

	private void OnParameterChangedImpl(string key, object value)
	{
		switch(key)
		{
		case PARAM_KEY_AVOID_INSTANT_DEATH_HP_RATE:
		{
			int rate = (int)value;
			SetAvoidInstantDeathTargetHpRate(rate);
		}
		break;
		}
	}
}
