using UnityEngine;

/// <summary>
/// The out-game screens' top and bottom menus.
/// </summary>
public class OutGameMenu : MonoBehaviour
{
	[SerializeField] private GameObject m_TopMenu;
	[SerializeField] private GameObject m_BottomMenu;

	public void CloseTopMenu() { m_TopMenu.SetActive(false); }
	public void OpenBottomMenu() { m_BottomMenu.SetActive(true); }
	public void CloseBottomMenu() { m_BottomMenu.SetActive(false); }
}
