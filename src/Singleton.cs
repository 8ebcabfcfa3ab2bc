using UnityEngine;

/// <summary>
/// A manager placed once in the scene; reached as Singleton&lt;T&gt;.I or T.I.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T s_Instance;

	public static T I
	{
		get { return s_Instance; }
	}

	public static bool IsValid()
	{
		return s_Instance != null;
	}

	protected virtual void Awake()
	{
		if (s_Instance == null) {
			s_Instance = (T)this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (s_Instance == this) {
			s_Instance = null;
		}
	}
}
