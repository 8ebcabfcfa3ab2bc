using System.Collections.Generic;

/// <summary>
/// The assets of one download, by path.
/// </summary>
public class AssetsModel : NetworkModel
{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
