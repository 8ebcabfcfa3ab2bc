public class CardModel
{
	public class Param
	{
		/// <summary>
		/// The characters who talk to the player.
		/// </summary>
		public enum NPCIndex
		{
			Helena,
		}
	}
}
