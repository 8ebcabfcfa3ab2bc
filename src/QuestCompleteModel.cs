using System.Collections.Generic;

/// <summary>
/// What a cleared quest gives: the units' growth and the rewards.
/// </summary>
public class QuestCompleteModel
{
	public class CardStatus
	{
		public int level;
		public int exp;
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}

	/// <summary>
	/// The experience at which a level starts (expPrev) and ends (expNext).
	/// </summary>
	public class ExpInfo
	{
		public int level;
		public int expPrev;
		public int expNext;
	}

	public class UserCard
	{
		public CardStatus before;
		public CardStatus after;
		public List<ExpInfo> expInfos = new List<ExpInfo>();
	}

	public class TicketRewardInfo
	{
		public int ticketId;
		public int getNum;
	}

	/// <summary>
	/// A reward shown as a picture, with a message and a page it links to.
	/// </summary>
	public class OtherRewardInfo
	{
		public string imagePath;
		public string jumpMessage;
		public string browseJumpUrl;
	}

	public class RewardInfo
	{
		public List<CardModel.Param> getCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();
		public List<ItemModel.Param> getItems = new List<ItemModel.Param>();
		public List<AccessoryModel.Param> getAccessories = new List<AccessoryModel.Param>();
		public List<AdvancedJobItemModel.Item> getAdvancedJobItems = new List<AdvancedJobItemModel.Item>();
		public List<ExBoardModel.Param> getFragments = new List<ExBoardModel.Param>();
		public List<EmblemModel.Info> getEmblems = new List<EmblemModel.Info>();
		public List<BuildingModel.Param> getOrnaments = new List<BuildingModel.Param>();
		public int getMoney;
		public int getCrystal;
		public int getAether;
		public List<TicketRewardInfo> getTicket = new List<TicketRewardInfo>();
	}
}
