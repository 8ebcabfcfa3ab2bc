using System.Collections.Generic;

/// <summary>
/// The town's buildings; the master holds each building's level table.
/// </summary>
public class BuildingModel
{
	public class BuildingInfo
	{
		public int bLevel;
		/// <summary>
		/// The building's models at this level, one for each variation.
		/// </summary>
		public List<string> modelIds = new List<string>();

		public string GetModelId(int variation)
		{
			return modelIds[variation];
		}
	}

	public class Param
	{
		public int bId;
		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();
	}

	public class MasterSendParam
	{
		public int bId;
	}

	public class MasterModel : NetworkModel
	{
		public const string URL = "building/master";

		public class Result
		{
			public Param building;
		}

		public Result result;
	}
}
