/// <summary>
/// A received stamp's id, image and name; image "x" maps to Stamp/x.png.
/// </summary>
public class StampModel
{
	public class StampReceiveParam
	{
		public int stampId;
		public string img;
		public string name;
	}

	public static string GetStampRewardImagePath(string img)
	{
		return string.Format("Stamp/{0}.png", img);
	}
}
