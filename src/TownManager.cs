using System.Collections;
using UnityEngine;

public class TownManager
{
	/// <summary>
	/// Loads the building's master into GlobalDataManager.buildingMaster unless it is there. An
	/// error asks to retry; No leaves for the fatal scene. It stops when the owner is destroyed.
	/// </summary>
	public static IEnumerator LoadBuildingMaster(int bId, MonoBehaviour owner)
	{
		var masters = Singleton<GlobalDataManager>.I.buildingMaster;
		while (!masters.ContainsKey(bId)) {
			BuildingModel.MasterModel ret = null;
			var param = new BuildingModel.MasterSendParam { bId = bId };
			Singleton<NetworkManager>.I.Request<BuildingModel.MasterSendParam, BuildingModel.MasterModel>(BuildingModel.MasterModel.URL, param, (r) => ret = r, string.Empty);
			while (ret == null) {
				yield return null;
			}
			if (owner == null) {
				yield break;
			}
			if (ret.Error == Error.None) {
				masters[bId] = ret.result.building;
				yield break;
			}
			Dialog.Result? sel = null;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => sel = s);
			while (sel == null) {
				yield return null;
			}
			if (sel != Dialog.Result.Yes) {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				yield break;
			}
		}
	}
}
