using UnityEngine;

public class AreaModel
{
	public enum RewardTypeIndex
	{
		None,
		Weapon,
		Item,
		Money,
	}

	public class Param
	{
		public enum Status
		{
			None,
			Lock,
			New,
			Cleared,
			Closed,
			UpdateRequired,
		}

		public int areaId;
		public Status AreaStatus;
		/// <summary>The area's place on the world map, at one third of the panel's scale.</summary>
		public Vector3 Pos;
		public int normalPercent;
		public int hardPercent;
		public RewardTypeIndex NormalRewardType;
		public int normalRewardId;
		public string normalRewardName;
		public RewardTypeIndex HardRewardType;
		public int hardRewardId;
		public string hardRewardName;
	}
}
