/*
 * Shows a received stamp in a dialog. Setup hides the dialog, starts loading the stamp image and
 * sets the name; Open shows the dialog and starts its tween; the OK button runs the stored
 * callback and destroys the object.
 */
using UnityEngine;

public class UI_ResultGetStamp : MonoBehaviour
{
	[SerializeField]
	private UITexture m_StampTexture;
	[SerializeField]
	private GameObject m_DialogRoot;
	[SerializeField]
	private UILabel m_StampName;
	[SerializeField]
	private TweenScale m_OpenTween;

	private System.Action m_OnClose;


	public void OnDestroy()
	{
		// Releases resources loaded under this owner, but only if the manager still exists.
		if (Singleton< ResourceManager >.IsValid())
		{
			Singleton< ResourceManager >.I.Unload(this);
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="data"></param>
	public void Setup(StampModel.StampReceiveParam data)
	{
		m_DialogRoot.SetActive(false);
		m_StampTexture.gameObject.SetActive(false);

		// スタンプの絵
		string path = StampModel.GetStampRewardImagePath(data.img);
		StartCoroutine(Singleton< ResourceManager >.I.LoadAsync(
			path,
			this,
			(asset) =>
			{
				// Unity's null check skips the assignment if this component was destroyed before
				// loading finished.
				if (this == null) return;

				m_StampTexture.mainTexture = asset.asset as Texture2D;
				m_StampTexture.gameObject.SetActive(true);
			},
			true, false, true, false));

		// スタンプの名称
		m_StampName.text = data.name;
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="onComplete"></param>
	public void Open(System.Action onComplete = null)
	{
		// Always replaced, so passing null clears any earlier callback.
		m_OnClose = onComplete;

		m_DialogRoot.SetActive(true);
		m_OpenTween.enabled = true;
	}
	
	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		if (null != m_OnClose )
		{
			m_OnClose();
		}
		Destroy( gameObject );
	}


	#region イベント処理

	/// <summary>
	/// ボタン押下時の処理
	/// </summary>
	public void OnButton( GameObject button )
	{
		switch( button.name )
		{
		case "Button OK":
			Close();
			break;
		}
	}

	#endregion
}
