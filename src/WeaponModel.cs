/// <summary>
/// Weapon kinds and ids; image paths pad the id to six digits, so id 101 gives
/// Weapon/weapon_000101.png.
/// </summary>
public class WeaponModel
{
	public enum WeaponType
	{
		Sword,
		Lance,
		Bow,
		Staff,
	}

	public class Param
	{
		public int weaponId;
		public WeaponType type;
	}

	public static string GetImagePath(int weaponId)
	{
		return string.Format("Weapon/weapon_{0:D6}.png", weaponId);
	}
}
