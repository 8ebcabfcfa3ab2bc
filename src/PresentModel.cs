namespace WebAPIRequest
{
	/// <summary>
	/// What the present box holds.
	/// </summary>
	public class PresentModel
	{
		public class Param
		{
			public UI_PresentIcon.IconInfo.Type type;
			public string id;
			public int Num;
		}
	}
}
