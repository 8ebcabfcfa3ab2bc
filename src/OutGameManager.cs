using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one out-game scene at a time, each from its prefab "UI/Prefabs/UI_" + the scene's name,
/// and holds the menus they share.
/// </summary>
public class OutGameManager : Singleton<OutGameManager>
{
	public enum Scene
	{
		None,
		Title,
		World,
		Area,
		Fatal,
	}

	private const float FADE_TIME = 0.3f;

	public OutGameMenu Menu;

	private Scene m_Scene = Scene.None;
	private GameObject m_SceneObject;

	public Scene CurrentScene
	{
		get { return m_Scene; }
	}

	protected override void Awake()
	{
		base.Awake();
		Menu = (Instantiate(Resources.Load("UI/Prefabs/OutGameMenu")) as GameObject).GetComponent<OutGameMenu>();
		Menu.name = "OutGameMenu";
	}

	/// <summary>
	/// Leaves the scene shown for the given one; with fade, input is blocked while the screen
	/// fades out first.
	/// </summary>
	public void ChangeScene(Scene scene, bool fade)
	{
		StartCoroutine(ChangeSceneCoroutine(scene, fade));
	}

	private IEnumerator ChangeSceneCoroutine(Scene scene, bool fade)
	{
		if (fade) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			yield return new WaitForSeconds(FADE_TIME);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		}
		if (m_SceneObject != null) {
			Destroy(m_SceneObject);
		}
		Debug.Log("Scene: " + scene);
		m_Scene = scene;
		m_SceneObject = Instantiate(Resources.Load("UI/Prefabs/UI_" + scene)) as GameObject;
		m_SceneObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		m_SceneObject.transform.localScale = Vector3.one;
		m_SceneObject.transform.localPosition = Vector3.zero;
		UIController controller = m_SceneObject.GetComponent<UIController>();
		if (controller != null) {
			controller.Open(null);
		}
	}
}
