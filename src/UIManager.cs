using UnityEngine;

/// <summary>
/// Holds the UI roots: the screens' camera and the common UI over it.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	public GameObject SystemGUICamera;
	public CommonUI CommonUI;

	protected override void Awake()
	{
		base.Awake();
		SystemGUICamera = new GameObject("SystemGUICamera");
		CommonUI = (Instantiate(Resources.Load("UI/Prefabs/CommonUI")) as GameObject).GetComponent<CommonUI>();
		CommonUI.name = "CommonUI";
	}
}
