/*
 * Turns anything that can be given to the player into a sprite name and shows it on one UISprite.
 * Each ToIconInfo overload reads its model's id field and pairs it with a fixed kind; the
 * PresentModel overload takes the kind from the data instead. The Create...IconInfo helpers build
 * kinds that carry no id. IconInfo.SpriteName builds the name from the kind and the id, and
 * SetIcon only copies that name onto m_SpriteIcon.
 */
using UnityEngine;
using WebAPIRequest;

/// <summary>
/// The icon of anything the player can be given: its sprite is named after the kind and id.
/// </summary>
public class UI_PresentIcon : MonoBehaviour
{
	public class IconInfo
	{
		public enum Type
		{
			Card,
			Weapon,
			Item,
			Accessory,
			AdvancedJobItem,
			Fragment,
			Emblem,
			Building,
			Gold,
			Aether,
			Ticket,
			Crystal,
		}

		public Type type;
		public string idString = string.Empty;

		public IconInfo(Type type, object id)
		{
			this.type = type;
			// A null id becomes an empty string, so SpriteName leaves out the underscore and id
			// part. An id of 0 is still written out, so weapon 0 gives "icon_weapon_0".
			this.idString = id == null ? string.Empty : id.ToString();
		}

		/// <summary>
		/// "icon_weapon_100101"; kinds with no id are "icon_gold" and the like.
		/// </summary>
		public string SpriteName
		{
			// The kind name is lower-cased with no separators, so AdvancedJobItem with id 7 gives
			// "icon_advancedjobitem_7", and Gold gives "icon_gold".
			get { return "icon_" + type.ToString().ToLower() + (idString.Length > 0 ? "_" + idString : string.Empty); }
		}
	}

	[SerializeField] private UISprite m_SpriteIcon;

	public void SetIcon(IconInfo info)
	{
		m_SpriteIcon.spriteName = info.SpriteName;
	}

	public static IconInfo ToIconInfo(CardModel.Param card) { return new IconInfo(IconInfo.Type.Card, card.cardId); }
	public static IconInfo ToIconInfo(WeaponModel.Param weapon) { return new IconInfo(IconInfo.Type.Weapon, weapon.weaponId); }
	public static IconInfo ToIconInfo(ItemModel.Param item) { return new IconInfo(IconInfo.Type.Item, item.iId); }
	public static IconInfo ToIconInfo(AccessoryModel.Param accessory) { return new IconInfo(IconInfo.Type.Accessory, accessory.accessoryId); }
	public static IconInfo ToIconInfo(AdvancedJobItemModel.Item item) { return new IconInfo(IconInfo.Type.AdvancedJobItem, item.itemId); }
	public static IconInfo ToIconInfo(ExBoardModel.Param fragment) { return new IconInfo(IconInfo.Type.Fragment, fragment.fragmentId); }
	public static IconInfo ToIconInfo(EmblemModel.Info emblem) { return new IconInfo(IconInfo.Type.Emblem, emblem.emblemId); }
	public static IconInfo ToIconInfo(PresentModel.Param present) { return new IconInfo(present.type, present.id); }

	/// <summary>
	/// A building's icon; its idString is the model to show.
	/// </summary>
	public static IconInfo CreateBuildingIconInfo() { return new IconInfo(IconInfo.Type.Building, null); }
	public static IconInfo CreateGoldIconInfo() { return new IconInfo(IconInfo.Type.Gold, null); }
	public static IconInfo CreateCrystalIconInfo() { return new IconInfo(IconInfo.Type.Crystal, null); }
	public static IconInfo CreateAetherIconInfo() { return new IconInfo(IconInfo.Type.Aether, null); }
	public static IconInfo CreateTicketIconInfo() { return new IconInfo(IconInfo.Type.Ticket, null); }
}
