/// <summary>
/// The player's own data.
/// </summary>
public class PlayerModel
{
	public class Town
	{
		/// <summary>
		/// The highest room number the player has; rooms run from 0.
		/// </summary>
		public int roomMaxNo;
	}

	public Town town = new Town();
}
