using UnityEngine;

/// <summary>
/// The first scene's object: creates the game's managers.
/// </summary>
public class Bootstrap : MonoBehaviour
{
	void Awake()
	{
		var managers = new GameObject("Managers");
		managers.AddComponent<EffectManager>();
	}
}
