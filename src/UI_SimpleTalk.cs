/*
 * Shows a list of pages one at a time on two labels: the speaker's NPCIndex name and the body
 * text. Open sets the page to -1 and then advances once, so page 0 appears at once. Each button
 * press advances again, and stepping past the last page hides the object and calls onClose. With
 * no pages, Open closes straight away.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A short talk: its pages are shown one by one, each with the speaker; it closes after the last.
/// </summary>
public class UI_SimpleTalk : MonoBehaviour
{
	public class PageInfo
	{
		public string m_Body;
		public CardModel.Param.NPCIndex m_Character;

		public void SetCharacter(CardModel.Param.NPCIndex character)
		{
			m_Character = character;
		}
	}

	public class OpenInfo
	{
		public List<PageInfo> m_PageInfos = new List<PageInfo>();
	}

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelBody;

	private OpenInfo m_Info;
	private int m_Page;
	private System.Action m_OnClose;

	public void Open(OpenInfo info, System.Action onClose)
	{
		m_Info = info;
		m_OnClose = onClose;
		m_Page = -1;
		gameObject.SetActive(true);
		NextPage();
	}

	private void NextPage()
	{
		m_Page++;
		if (m_Page >= m_Info.m_PageInfos.Count) {
			gameObject.SetActive(false);
			if (m_OnClose != null) {
				m_OnClose();
			}
			return;
		}
		PageInfo page = m_Info.m_PageInfos[m_Page];
		m_LabelName.text = page.m_Character.ToString();
		m_LabelBody.text = page.m_Body;
	}

	public void OnButton(GameObject buttonObj)
	{
		NextPage();
	}
}
