/// <summary>
/// The unit the player is, its weapon and the animation it plays.
/// </summary>
public partial class Player
{
	public UnitModel.Param unit;
	public WeaponModel.Param EquipWeapon;
	public string currentAnimationName;
}
