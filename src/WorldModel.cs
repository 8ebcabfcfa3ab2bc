/*
 * Response shape for "area/list", holding its areas, plus a world's id, name and areas. Area image
 * paths pad the id to three digits, so area 5 gives World/area_005.png and
 * World/area_name_005.png.
 */
using System.Collections.Generic;

/// <summary>
/// The area list of one world.
/// </summary>
public class WorldModel : NetworkModel
{
	public const string URL = "area/list";

	public class Param
	{
		public int worldId;
		public string name;
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
	}

	public class Result
	{
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
	}

	public Result result;

	public static string GetImageAreaPath(int areaId)
	{
		return string.Format("World/area_{0:D3}.png", areaId);
	}

	public static string GetImageAreaNamePath(int areaId)
	{
		return string.Format("World/area_name_{0:D3}.png", areaId);
	}
}
