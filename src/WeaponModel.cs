public class WeaponModel
{
	public static string GetImagePath(int weaponId)
	{
		return string.Format("Weapon/weapon_{0:D6}.png", weaponId);
	}
}
