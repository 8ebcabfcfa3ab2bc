/*
 * Shows one world-map area tile from area data, two textures and two click callbacks that
 * OpenImmediate stores before redrawing. UpdateView works out locked, new and cleared from the
 * area status and the two clear percentages, then sets the button, name image, badge, crowns and
 * percentage labels; OnEnable redraws from the stored data. A "New" badge pulses in a loop through
 * iTween. OnButton sends each click by object name to the reward or area callback. CleanUpAssets
 * drops the data, callbacks and textures, and OnDestroy runs it before unloading unused assets.
 */
using UnityEngine;

public class UI_WorldArea : MonoBehaviour 
{
	[SerializeField] private UITexture	m_TextureArea;				//エリア画像
	[SerializeField] private UITexture	m_TextureName;				//エリア名画像
	[SerializeField] private UISprite	m_SpriteNew;				//「New」など
	[SerializeField] private GameObject	m_ObjClearStatus;			//クリア情報
	[SerializeField] private UISprite 	m_spriteNormalCrown;		//通常クラウン透過
	[SerializeField] private UISprite 	m_spriteNormalCrownShine;	//通常クラウン
	[SerializeField] private UILabel	m_labelNormalClear;			//通常クリア率
	[SerializeField] private UISprite 	m_spriteHardCrown;			//HARDクラウン透過
	[SerializeField] private UISprite 	m_spriteHardCrownShine;		//HARDクラウン
	[SerializeField] private UILabel	m_labelHardClear;			//HARDクリア率

	public	AreaModel.Param				m_Area			= null;		//基本データ
	
	private System.Action<UI_WorldArea>	m_OnClick		= null;		//クリック時の動作
	private System.Action<UI_WorldArea>	m_OnClickReward	= null;		//クリア報酬ボタンクリック時の動作

	//---------------------------------------------------
	// 破棄
	//---------------------------------------------------
	private void OnDestroy()
	{
		CleanUpAssets();
		// Runs after CleanUpAssets so that this object no longer references the area textures when
		// unused assets are unloaded.
		Resources.UnloadUnusedAssets();
	}
	//---------------------------------------------------
	// アセット破棄
	//---------------------------------------------------
	public void CleanUpAssets()
	{
		// Stops every tween on the badge, including the looping New animation, which would
		// otherwise restart itself.
		iTween.Stop(m_SpriteNew.gameObject);
		
		m_Area				= null;
		m_OnClick			= null;
		m_OnClickReward		= null;
		
		m_TextureArea.mainTexture = null;
		m_TextureName.mainTexture = null;
	}
	//---------------------------------------------------
	// Display Change Callback
	//---------------------------------------------------
	private void OnEnable()
	{
		UpdateView();
	}

	/// <summary>
	/// 画像をすぐに新しくする
	/// </summary>
	public void OpenImmediate(AreaModel.Param area, Texture textureArea, Texture textureName, System.Action<UI_WorldArea> onClick, System.Action<UI_WorldArea> onClickReward)
	{
		m_Area				= area;
		m_OnClick			= onClick;
		m_OnClickReward		= onClickReward;
		
		m_TextureArea.mainTexture = textureArea;
		m_TextureName.mainTexture = textureName;

		UpdateView();
	}

	/// <summary>
	/// 表示を更新する
	/// </summary>
	private void UpdateView()
	{
		bool status_enabled = m_Area.AreaStatus != AreaModel.Param.Status.Lock;					//状態その1
		bool status_new		= m_Area.AreaStatus == AreaModel.Param.Status.New;					//状態その2
		bool status_cleared	= m_Area.AreaStatus == AreaModel.Param.Status.Cleared;				//状態その3

		// Complete needs Cleared status and both percentages at 100 or more; normal 100 with hard
		// 80 gives false, so the badge reads cleared.
		bool status_clear	= status_cleared && m_Area.normalPercent >= 100 && m_Area.hardPercent >= 100;	//全クリアかどうか


		//ボタンは最初はOFFにしておいて、OFFじゃなければボタンを.
		UIButton button	= m_TextureArea.GetComponent<UIButton>();
		// A locked area gets both the button and its collider disabled, so it neither looks
		// pressable nor receives clicks.
		button.isEnabled = button.collider.enabled = status_enabled;

		//最初はエリア名も隠しておく。
		m_TextureName.gameObject.SetActive(status_enabled);

		//最初はNewも隠しておく
		m_SpriteNew.gameObject.SetActive(status_new || status_cleared);
		// New takes priority, then complete over cleared; for other statuses the name is still set
		// but the badge stays hidden.
		m_SpriteNew.spriteName = status_new ? "txt_new" : status_clear ? "txt_complete" : "txt_cleared";
		// Resizes the sprite to the chosen image, since the three badge images can differ in size.
		m_SpriteNew.MakePixelPerfect();

		//newならアニメーション
		if(status_new)
		{
			NewAnimation(m_SpriteNew.gameObject, 1.0f);
		}

		
		//クリア状態
		if(status_cleared)
		{
			m_ObjClearStatus.SetActive(true);
			// Only the shine crowns are toggled, each at 100 percent or more; the translucent
			// crown sprites stay as they are.
			m_spriteNormalCrownShine.gameObject.SetActive(m_Area.normalPercent >= 100);
			m_labelNormalClear.text = m_Area.normalPercent.ToString() + "%";
			m_spriteHardCrownShine.gameObject.SetActive(m_Area.hardPercent >= 100);
			m_labelHardClear.text = m_Area.hardPercent.ToString() + "%";
			}else{
			m_ObjClearStatus.SetActive(false);
		}
	}
	
	//-------------------------------------------------------
	//新登場アニメーション
	//-------------------------------------------------------
	public void NewAnimation(GameObject obj, float delay)
	{
		// Stopping by name first keeps repeated calls, such as one per OnEnable, from stacking
		// loops on the same object.
		iTween.StopByName(obj, "NewAnimation");
		
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);
		
		System.Action onComplete = delegate () {
			System.Action onCompleteLoop = delegate () {
				NewAnimation(obj, 1.75f);
			};
			
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", onCompleteLoop));
		};
		
		// After the delay, a 0.01 s snap reaches the squashed scale, then onComplete springs it
		// back to 1 over 0.75 s and calls NewAnimation again with a 1.75 s delay, repeating until
		// stopped.
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", delay, "oncomplete", onComplete));
	}
	
	//---------------------------------------------------
	// ボタンクリック
	//---------------------------------------------------
	public void OnButton(GameObject buttonObj)
	{
		// Only an object named ClearStatus triggers the reward callback; any other name triggers
		// the area callback, and null callbacks are skipped.
		switch(buttonObj.name)
		{
			case "ClearStatus":							//クリア状態クリック
				if(m_OnClickReward != null)		m_OnClickReward(this);
				break;

				default:									//それ以外（通常はワールドエリア）
				if(m_OnClick != null)			m_OnClick(this);
				break;
			}
	}
}
