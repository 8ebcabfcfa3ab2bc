using UnityEngine;

/// <summary>
/// One reward: its icon and, for what comes in numbers, how many.
/// </summary>
public class UI_InfiniteRewardItem : MonoBehaviour
{
	[SerializeField] private UI_PresentIcon m_Icon;
	[SerializeField] private UILabel m_LabelNum;

	public void SetPresent(UI_PresentIcon.IconInfo info)
	{
		m_Icon.SetIcon(info);
	}

	/// <summary>
	/// A negative count hides the number.
	/// </summary>
	public void SetNum(int num)
	{
		m_LabelNum.gameObject.SetActive(num >= 0);
		m_LabelNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), num);
	}
}
