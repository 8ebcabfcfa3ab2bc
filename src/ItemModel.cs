/// <summary>
/// An item's id, name and count; its image path pads the id to six digits, so id 42 gives
/// Item/item_000042.png.
/// </summary>
public class ItemModel
{
	public class Param
	{
		public int iId;
		public string name;
		public int num;

		public string GetImagePath()
		{
			return string.Format("Item/item_{0:D6}.png", iId);
		}
	}
}
