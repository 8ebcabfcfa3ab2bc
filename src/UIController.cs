using UnityEngine;

/// <summary>
/// A screen the OutGameManager opens.
/// </summary>
public class UIController : MonoBehaviour
{
	/// <summary>
	/// Shows the screen; onComplete gets whether it opened.
	/// </summary>
	public virtual void Open(System.Action<bool> onComplete)
	{
		if (onComplete != null) {
			onComplete(true);
		}
	}
}
