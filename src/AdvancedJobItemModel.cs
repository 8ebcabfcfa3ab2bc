/// <summary>
/// The items that open an advanced job (the change spheres).
/// </summary>
public class AdvancedJobItemModel
{
	public class Item
	{
		public int itemId;
	}
}
