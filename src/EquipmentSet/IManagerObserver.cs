/*
 * Callbacks for loading a unit's equipment set, closing an ExBoard, and weapon or accessory change
 * clicks.
 */
namespace EquipmentSet
{
	public interface IManagerObserver
	{
		void OnLoadEquipmentSet(UnitModel.Param unit);

		void OnExBoardClose(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param exBoard, ExBoardTreeListModel.Board board);

		void OnClickWeaponChange();

		void OnClickAccessoryChange(int index);
	}
}
