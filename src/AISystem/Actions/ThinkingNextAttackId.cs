/*
 * Picks the next attack for a player character. It stores the chosen skill id in a named int
 * parameter of the owning AI, and the action finishes within the same OnEnter call. The card's
 * action skill is used only if its id is non-zero, it exists in ActionSkillTable and the player's
 * SP covers its cost. Otherwise the id from GetNormalAttackSkillId(0) is stored. When the skill is
 * affordable, a chance based on leftover SP and HP decides between it and the normal attack.
 */
using System;

using UnityEngine;

namespace AISystem.Actions
{
	[Serializable]
	[Category("Character")]
	public class ThinkingNextAttackId : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string outputIntParameter;

		public override void OnEnter()
		{
			NamedParameter param = owner.GetParameter(outputIntParameter);
			// If the parameter is missing or is not an IntParameter, or if the owner has no Player
			// component, the action finishes and the parameter is left unchanged.
			if (param == null)
			{
				this.Finish();
				return;
			}

			IntParameter intParam = param as IntParameter;
			if (intParam == null)
			{
				this.Finish();
				return;
			}

			GameObject go = owner.gameObject;
		
			Character chara = go.GetComponent<Character>();
			if (chara == null)
			{
				this.Finish();
				return;
			}
			Player player = chara as Player;
			if (player == null)
			{
				this.Finish();
				return;
			}


			// An id of 0 means no action skill, either because the unit or card is null or because
			// the card's asId1 is 0.
			int actionSkillID = 0;
			if (player.unit != null)
			{
				if (player.unit.Card != null)
				{
					actionSkillID = player.unit.Card.asId1;
				}
			}

			if (actionSkillID == 0)
			{
				SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
				this.Finish();
				return;
			}

			if (ActionSkillTable.Datas.ContainsKey(actionSkillID) == false)
			{
				SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
				this.Finish();
				return;
			}
			ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[actionSkillID];
			int spCost = actionSkill.sp;
			int charaSp = player.Sp;
			int charaMaxSp = player.MaxSp;
			if (charaSp < spCost)
			{
				SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
				this.Finish();
				return;
			}

			// This is the SP fraction left after paying the cost, not the current fraction; e.g.
			// Sp 80, cost 20, MaxSp 100 gives 0.6.
			float spPercent = (float)(charaSp - spCost) / (float)charaMaxSp;
			float hpPercent = (float)player.Hp / (float)player.MaxHp;

			// Skill chance: above half SP after cost it is certain below 30% HP and 50% otherwise;
			// at half or less it is 50% below 30% HP and 30% otherwise. Random.Range(0, 100) on
			// ints yields 0 to 99, so rnd < 50 hits 50 of 100 values.
			if (spPercent > 0.5f)
			{
				if (hpPercent < 0.3f)
				{
					SetupSkill(intParam, actionSkill.skillId);
				} else
				{
					int rnd = UnityEngine.Random.Range(0, 100);
					if (rnd < 50)
					{
						SetupSkill(intParam, actionSkill.skillId);
					} else
					{
						SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
					}
				}
			}
			else
			{
				if (hpPercent < 0.3f)
				{
					int rnd = UnityEngine.Random.Range(0, 100);
					if (rnd < 50)
					{
						SetupSkill(intParam, actionSkill.skillId);
					} else
					{
						SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
					}
				} else
				{
					int rnd = UnityEngine.Random.Range(0, 100);
					if (rnd < 30)
					{
						SetupSkill(intParam, actionSkill.skillId);
					} else
					{
						SetupNormalAttack(intParam, player.GetNormalAttackSkillId(0));
					}
				}
			}

			this.Finish();
		}

		private void SetupSkill(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}
		private void SetupNormalAttack(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}
	}
}
