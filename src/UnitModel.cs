/// <summary>
/// A unit of the player's party: a character card with its weapon.
/// </summary>
public class UnitModel
{
	public class Param
	{
		public int unitId;
		public string FullName;
		public CardModel.Param Card;
		public WeaponModel.Param Weapon;
	}
}
