using UnityEngine;

/// <summary>
/// A unit's details: its name, card and weapon; OK closes it through the callback.
/// </summary>
public class UI_UnitDetail : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelWeapon;

	private UnitModel.Param m_Unit;
	private System.Action<UnitModel.Param, Dialog.Result> m_OnClose;

	public void Open(UnitModel.Param unit, Dialog.Type type, System.Action<UnitModel.Param, Dialog.Result> onClose)
	{
		m_Unit = unit;
		m_OnClose = onClose;
		m_LabelName.text = unit.FullName;
		m_LabelWeapon.text = unit.Weapon.type.ToString();
	}

	public void OnButton(GameObject buttonObj)
	{
		if (m_OnClose != null) {
			m_OnClose(m_Unit, Dialog.Result.OK);
		}
	}
}
