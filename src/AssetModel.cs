/// <summary>
/// One downloaded asset: a texture for an image, else a text asset.
/// </summary>
public class AssetModel
{
	public string path;
	public UnityEngine.Object asset;
}
