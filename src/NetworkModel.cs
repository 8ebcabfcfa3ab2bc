/// <summary>
/// What every answer of the game server carries: the error it ended with.
/// </summary>
public class NetworkModel
{
	public Error Error;
}
