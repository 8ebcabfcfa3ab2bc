namespace Message
{
	/// <summary>
	/// Ids of the common messages; their texts are in Resources/Messages.json.
	/// </summary>
	public enum Common_msg
	{
		NETWORK_ERROR,
		CMN_NUM_X,
		QUEST_UNKNOWN_AREA,
		QUEST_UPDATE_REQUIRED_AREA,
		SPBOX_SKIP,
		SYS_CONFIRM_BACK_TO_TITLE,
		TUTO_TALK_HARDMODE1,
		TUTO_TALK_HARDMODE2,
		WORLD_REWARD_NORMAL,
		WORLD_REWARD_NORMAL_COMPLETE,
		WORLD_REWARD_HARD,
		WORLD_REWARD_HARD_COMPLETE,
	}
}
