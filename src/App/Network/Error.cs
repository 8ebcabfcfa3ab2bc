// The lists' bare Error is this same type.
global using Error = App.Network.Error;

namespace App.Network
{
	/// <summary>
	/// How a request to the game server ended.
	/// </summary>
	public enum Error
	{
		None,
		Connection,
		Server,
		NotFound,
	}
}
