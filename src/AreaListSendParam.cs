/// <summary>
/// Holds one public int, wid, and has no behaviour.
/// </summary>
public class AreaListSendParam
{
	public int wid;
}
