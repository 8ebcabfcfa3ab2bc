/*
 * Handles the player's shield-break state: removing the disabled-guard effect, ending the break
 * and firing a one-shot recovery callback, plus finding a passive skill by category.
 */
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// シールド効果が無効の演出を削除する.
    /// </summary>
    public void DestroyShieldDisableEffect()
    {
        if (this.m_DisableGurdEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(this.m_DisableGurdEffect, true);
            // Clearing the field makes later calls do nothing.
            this.m_DisableGurdEffect = null;
        }
    }

    /// <summary>
    /// シールドブレイク状態が解除された.
    /// </summary>
    public void RemoveShieldDisable()
    {
        this.IsShieldBreak = false;
        this.ShieldBreakTime = 0f;
        if (this.onRecoveryShieldBreak != null)
        {
            this.onRecoveryShieldBreak();
            // Cleared after invoking, so each registered callback runs once.
            this.onRecoveryShieldBreak = null;
        }
        if (m_shieldType == Player.ShieldType.ADV_LANCER_GUARD
            && m_shieldLevel == 1)
        {
            // An advanced lancer guard at level 1 goes back to level 0.
            this.ChangeShieldLevel(0);
        }
    }

    public override PassiveSkill GetPassiveSkill(Refer.PassiveSkillCategory category)
    {
        for (int i = 0; i < this.PassiveSkills.Count; i++)
        {
            PassiveSkill item = this.PassiveSkills[i];
            // Returns the first match; null if no skill matches.
            if (item.Category == (int)category)
            {
                return item;
            }
        }
        return null;
    }
}
