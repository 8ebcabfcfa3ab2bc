/*
 * Boss that cannot be touched. After base Start it turns off gravity, targeting and hit mode, and
 * both the damage check and the multi-lock-on check return false.
 */
using UnityEngine;

public class Monster_2162 : BossMonster
{
	protected override void Start()
	{
		base.Start();

		IsGravity = false;
		IsNonTarget = true;
		SetTargetable(false);
		SetHitMode(false);
	}

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        return false;
    }

    public override bool IsEnableMultiLockOn(Character owner)
    {
        return false;
    }
}
