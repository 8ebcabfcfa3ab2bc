/// <summary>
/// Holds an accessory's id, which UI_PresentIcon turns into an accessory icon.
/// </summary>
public class AccessoryModel
{
	public class Param
	{
		public int accessoryId;
	}
}
