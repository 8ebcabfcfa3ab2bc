/// <summary>
/// The fragments that fill the extra board.
/// </summary>
public class ExBoardModel
{
	public class Param
	{
		public int fragmentId;
	}
}
