/*
 * Large catch monster. Awake sets sizeType to Large after the base setup, and
 * ForceExecActionObjectName returns its two grab action names.
 */
using UnityEngine;

public class Monster_2160 : CatchMonster
{
	readonly string[] ForceExecActionObjectNames = new string[]{
		"掴み設定",
		"掴み開始",
	};

	protected override void Awake()
	{
		base.Awake();

		sizeType = Monster.SizeType.Large;
	}

    public override string[] ForceExecActionObjectName()
    {
        return ForceExecActionObjectNames;
    }

	private void Attracted(bool isValid)
	{
		if(isValid)
		{
			StartForceMoveWithPlayer(-5f);
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}

}
