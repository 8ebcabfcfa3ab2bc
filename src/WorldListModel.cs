/*
 * Response shape for "world/list": a result holding the list of worlds.
 */
using System.Collections.Generic;

public class WorldListModel : NetworkModel
{
	public const string URL = "world/list";

	public class Result
	{
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}

	public Result result;
}
