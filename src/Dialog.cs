/*
 * Shows a message with the buttons that its type selects and keeps the callback given to Open. A
 * button click reports which button was pressed and then removes the dialog.
 */
using UnityEngine;

/// <summary>
/// The common dialog: a message with OK, or Yes and No, answered once by a click.
/// </summary>
public class Dialog : MonoBehaviour
{
	public enum Type
	{
		OK,
		YesNo,
	}

	public enum Result
	{
		OK,
		Yes,
		No,
	}

	[SerializeField] private UILabel m_LabelMessage;
	[SerializeField] private GameObject m_ButtonOK;
	[SerializeField] private GameObject m_ButtonYes;
	[SerializeField] private GameObject m_ButtonNo;

	private System.Action<Result> m_OnClose;

	public void Open(Type type, string message, System.Action<Result> onClose)
	{
		// Each Open replaces the callback, and null is allowed because OnButton checks for it.
		m_OnClose = onClose;
		m_LabelMessage.text = message;
		m_ButtonOK.SetActive(type == Type.OK);
		m_ButtonYes.SetActive(type == Type.YesNo);
		m_ButtonNo.SetActive(type == Type.YesNo);
	}

	public void OnButton(GameObject buttonObj)
	{
		// Any object other than the Yes or No button, including the OK button, gives Result.OK.
		Result result = buttonObj == m_ButtonYes ? Result.Yes : buttonObj == m_ButtonNo ? Result.No : Result.OK;
		// Unity carries out Destroy at the end of the frame, so the callback below still runs on
		// this frame.
		Destroy(gameObject);
		if (m_OnClose != null) {
			m_OnClose(result);
		}
	}
}
