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

		public int cardId;
		/// <summary>
		/// Which set of motions the character moves with.
		/// </summary>
		public int motionType;
	}
}
