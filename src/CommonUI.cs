using UnityEngine;

/// <summary>
/// The UI every screen shares: the dialogs and the collider that blocks input.
/// </summary>
public class CommonUI : MonoBehaviour
{
	private const string PATH_PREFAB_DIALOG = "UI/Prefabs/Dialog";

	[SerializeField] private Collider m_FrontalCollider;

	public bool FrontalCollider
	{
		get { return m_FrontalCollider.gameObject.activeSelf; }
		set { m_FrontalCollider.gameObject.SetActive(value); }
	}

	/// <summary>
	/// Opens a dialog over the screen; onClose gets the button clicked.
	/// </summary>
	public void OpenDialog(Dialog.Type type, string message, System.Action<Dialog.Result> onClose, bool playSE = true)
	{
		if (playSE) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.dialog_open, false, 0f);
		}
		GameObject obj = Instantiate(Resources.Load(PATH_PREFAB_DIALOG)) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.GetComponent<Dialog>().Open(type, message, onClose);
	}

	/// <summary>
	/// Opens a dialog telling of a failed request.
	/// </summary>
	public void OpenDialog(Dialog.Type type, Error error, System.Action<Dialog.Result> onClose)
	{
		OpenDialog(type, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.NETWORK_ERROR), error), onClose);
	}
}
