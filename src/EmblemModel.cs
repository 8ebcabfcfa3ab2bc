/// <summary>
/// Holds an emblem's id, which UI_PresentIcon turns into an emblem icon.
/// </summary>
public class EmblemModel
{
	public class Info
	{
		public int emblemId;
	}
}
