using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the characters' models and puts characters on screen.
/// </summary>
public class CharacterManager : Singleton<CharacterManager>
{
	private const string PATH_PREFAB_PLAYER = "Character/Prefabs/Player";

	private GameObject m_PlayerModel;

	/// <summary>
	/// Loads the unit's model, over a frame, unless it is loaded already.
	/// </summary>
	public IEnumerator LoadUnit(UnitModel.Param unit)
	{
		if (m_PlayerModel != null) {
			yield break;
		}
		yield return null;
		m_PlayerModel = Resources.Load(PATH_PREFAB_PLAYER) as GameObject;
	}

	/// <summary>
	/// A player of the loaded unit, with its weapon, on the given layer.
	/// </summary>
	public Player PopOutGameCharacter(UnitModel.Param unit, Vector3 position, Quaternion rotation, int layer)
	{
		var obj = Instantiate(m_PlayerModel) as GameObject;
		obj.name = unit.FullName;
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		Util.SetLayerInChildren(obj.transform, layer);
		Player player = obj.GetComponent<Player>();
		player.unit = unit;
		player.EquipWeapon = unit.Weapon;
		return player;
	}
}
