/*
 * Shows quest reward icons as treasure boxes that drop, open and reveal the reward icons, ten
 * entries per page. Callers fill animationList through the AddList methods, then call Open. Each
 * entry pairs a box prefab asset with a hidden icon object. Setup takes the current page's slice
 * into currentAnimationList, instantiates and places its boxes, and StartTreasureBoxAnimation runs
 * the drop, open and result phases before showing the buttons. OnButton runs the one-shot
 * page-close action, then Close either advances currentPage and reopens, or runs the stored close
 * callback and destroys the object; Skip ends after a dialog. The texture path sets isShortAnim,
 * which replaces the open and result phases with a brief tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WebAPIRequest;
using System;


public class UI_ResultGetSpBox : MonoBehaviour
{

#region Serialize Fields

	/// <summary>
	/// Prefix for box prefab paths; GetSpBoxPath appends a six-digit id and the extension.
	/// </summary>
	public const string PATH_SPBOX_HEADER = "Logo/Prefabs/Quest/ResultTreasure/logo_spbox_";

	/// <summary>
	/// Grid spacing for box placement, used by TREASURE_POSITION_DATA and by the fallback layout in
	/// Setup; every box gets Y_POSISION as its height.
	/// </summary>
	private const int X_GRID = 400;
	private const int Z_GRID = 450;
	private const int Y_POSISION = -400;

	/// <summary>
	/// Entries per page; Setup indexes m_IconAnimationMulti by slot, so that array needs at least
	/// this many elements.
	/// </summary>
	private const int PAGE_NUM = 10;

	/// <summary>
	/// Only boxes whose slot index is a multiple of this play the drop sound, so slots 0, 3, 6 and
	/// 9.
	/// </summary>
	private const int cullingSE = 3;

    /// <summary>
    /// Zero-based page index, advanced only by Close.
    /// </summary>
    private int currentPage = 0;


	[SerializeField]
	private UnityEngine.GameObject m_TreasureRoot;
	/// <summary>
	/// Local x,z for the first five slots of a multi-box page: (0,450), (-400,450), (400,450),
	/// (0,900), (0,0).
	/// </summary>
	private readonly int[,] TREASURE_POSITION_DATA = new int[5, 2]
	{
		{ X_GRID * 0, Z_GRID * 1 },
		{ X_GRID *-1, Z_GRID * 1 },
		{ X_GRID * 1, Z_GRID * 1 },
		{ X_GRID * 0, Z_GRID * 2 },
		{ X_GRID * 0, Z_GRID * 0 },
	};

	[SerializeField]
	private UITweener m_DialogAnimation;
	[SerializeField]
	private UI_InfiniteRewardItem m_Icon;
	[SerializeField]
	private UnityEngine.Transform m_IconRoot;
	[SerializeField]
	private UILabel m_ItemMessage;
	/// <summary>
	/// Shared by every entry on a single-box page; TreasureBoxAnimation.Setup overwrites its
	/// resultScale.
	/// </summary>
	[SerializeField]
	private IconAnimationData m_IconAnimationSingle = new IconAnimationData();
	/// <summary>
	/// Layout for multi-box pages, indexed by the entry's slot within the page.
	/// </summary>
	[SerializeField]
	private IconAnimationData[] m_IconAnimationMulti = new IconAnimationData[PAGE_NUM]; // 類似の並び
	[SerializeField]
	private UIGridCustom m_ButtonGrid;
	[SerializeField]
	private UnityEngine.GameObject m_OKButton;
	[SerializeField]
	private UnityEngine.GameObject m_NextButton;
	[SerializeField]
	private UnityEngine.GameObject m_SkipButton;

#endregion

    /// <summary>
    /// アニメーションスキップが発動しているか
    /// </summary>
    private bool isShortAnim = false;

	/// <summary>
	/// Every entry added so far, in order of addition; each page is a slice of this list.
	/// </summary>
	private List<TreasureBoxAnimation> animationList = new List<TreasureBoxAnimation>();
    /// <summary>
    /// The slice shown now; Clear destroys its objects and empties it.
    /// </summary>
    private List<TreasureBoxAnimation> currentAnimationList = new List<TreasureBoxAnimation>();

    private System.Action m_nowPageOnClose = null;      //!< 現在表示しているページが閉じるタイミングで実行する処理
    private System.Action m_OnClose = null;             //!< 演出全体のクローズ時に実行する処理

	/// <summary>
	/// Root poses for a single box, for several boxes, and the pose tweened to in the result phase
	/// (several boxes only).
	/// </summary>
	private static readonly Vector3 TREASURE_ROOT_SINGLE_POSITION = new Vector3(0.0f, 150.0f, 1200.0f);
	private static readonly Quaternion TREASURE_ROOT_SINGLE_ROTATION = Quaternion.Euler(350.0f, 16.3f, 355.0f);

	private static readonly Vector3 TREASURE_ROOT_MULTI_POSITION = new Vector3(-130.0f, 0.0f, 1200.0f);
	private static readonly Quaternion TREASURE_ROOT_MULTI_ROTATION = Quaternion.Euler(335.0f, 15.0f, 355.0f);

	private static readonly Vector3 TREASURE_ROOT_RESULT_POSITION = new Vector3(0.0f, -200.0f, 1600.0f);
	private static readonly Quaternion TREASURE_ROOT_RESULT_ROTATION = Quaternion.Euler(305.0f, 0.0f, 0.0f);

    /// <summary>
    /// アイテムデータ追加処理
    /// </summary>
    /// <returns></returns>
    public IEnumerator AddListItemData( UnityEngine.Object boxAsset, QuestCompleteModel.RewardInfo rewardInfo )
    {
        // カード
        foreach( CardModel.Param getCard in rewardInfo.getCards )
        {
            // Categories are added in this fixed order, which sets the order of icons across slots
            // and pages.
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getCard ) );
        }

        // 武器
        foreach( WeaponModel.Param getWeapon in rewardInfo.getWeapons )
        {
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getWeapon ) );
        }

        // アイテム
        foreach( ItemModel.Param getItem in rewardInfo.getItems )
        {
            // Only items pass their count; the other categories take the default num of -1.
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getItem ), getItem.num );
        }

        // アクセサリー
        foreach( AccessoryModel.Param getAccessory in rewardInfo.getAccessories )
        {
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getAccessory ) );
        }

        // 上級職アイテム(スフィア)
        foreach ( AdvancedJobItemModel.Item getAdvJobItem in rewardInfo.getAdvancedJobItems )
        {
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getAdvJobItem ) );
        }

        // かけら
        foreach ( ExBoardModel.Param getFragment in rewardInfo.getFragments )
        {
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getFragment ) );
        }

        // エンブレム
        foreach ( EmblemModel.Info getEmblem in rewardInfo.getEmblems )
        {
            AddListItemData( boxAsset, UI_PresentIcon.ToIconInfo( getEmblem ) );
        }

        // 建造物
        foreach ( BuildingModel.Param getOrnament in rewardInfo.getOrnaments )
        {
            // The building master must be loaded before the lookup below, so this method has to
            // run as a coroutine and finish before Open.
            yield return StartCoroutine( TownManager.LoadBuildingMaster( getOrnament.bId, this ) );

            BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[getOrnament.bId];
            // The level-1 entry supplies the model id shown on the icon.
            BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find( o => 1 == o.bLevel);

            UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
            iconInfo.idString = buildingInfo.GetModelId(0);

            AddListItemData( boxAsset, iconInfo );
        }

        // ジェム・クリスタル・エーテル・チケット
        if ( 0 < rewardInfo.getMoney )      AddListItemData( boxAsset, UI_PresentIcon.CreateGoldIconInfo(),    rewardInfo.getMoney );
        // Currencies are added only when positive; tickets add one entry per ticket reward, each
        // with its own count.
        if ( 0 < rewardInfo.getCrystal )    AddListItemData( boxAsset, UI_PresentIcon.CreateCrystalIconInfo(), rewardInfo.getCrystal );
        if ( 0 < rewardInfo.getAether )     AddListItemData( boxAsset, UI_PresentIcon.CreateAetherIconInfo(),  rewardInfo.getAether );
        foreach ( QuestCompleteModel.TicketRewardInfo getTicket in rewardInfo.getTicket )
        {
            AddListItemData( boxAsset, UI_PresentIcon.CreateTicketIconInfo(), getTicket.getNum );
        }
        
        yield break;
    }

    /// <summary>
    /// テクスチャデータ追加
    /// </summary>
    /// <param name="_Texture"></param>
    public void AddListTextureData(UnityEngine.Object _boxAsset, Texture2D _texture, QuestCompleteModel.OtherRewardInfo _reward)
    {
        // テクスチャの表示
        m_Icon.gameObject.SetActive(false);
        // A bare UITexture object is built instead of cloning the icon template; it is 650 by 650
        // and sits 299 units above the icon root's origin.
        GameObject newTextureObj = new GameObject();
        newTextureObj.transform.parent = m_IconRoot;
        newTextureObj.transform.localScale = Vector3.one;
        newTextureObj.transform.localPosition = newTextureObj.transform.localPosition + new Vector3(0.0f, 299.0f, 0.0f);

        UITexture tex = newTextureObj.AddComponent<UITexture>();
        tex.mainTexture = _texture;
        tex.height = 650;
        tex.width = 650;

        // Hidden until the open phase shows it.
        newTextureObj.SetActive(false);
		TreasureBoxAnimation animation = new TreasureBoxAnimation(_boxAsset, newTextureObj);
		animationList.Add(animation);
        // アニメーション省略指定
        isShortAnim = true;

        // 専用の文言を挿入
        if (m_ItemMessage != null)
        {
            UILabel itemMsg = m_ItemMessage.GetComponent<UILabel>();
            if (itemMsg != null)
            {
                itemMsg.text = _reward.jumpMessage;
            }
        }

        // Only one page-close action is held, so a later call replaces an earlier one. OnButton
        // runs it before the page closes; it clears the short-animation flag so later pages
        // animate in full, and opens the reward's link when one is set.
        m_nowPageOnClose = () =>
        {
            isShortAnim = false;

            if (string.IsNullOrEmpty(_reward.browseJumpUrl) == false)
            {
                // 外部ブラウザ遷移
                Application.OpenURL(_reward.browseJumpUrl);
            }

        };
    }

	/// <summary>
	/// Converts the present entry to icon info and passes its Num as the count.
	/// </summary>
	public void AddListItemData(UnityEngine.Object boxAsset, PresentModel.Param param)
	{
		UI_PresentIcon.IconInfo info = UI_PresentIcon.ToIconInfo(param);
		AddListItemData(boxAsset, info, param.Num);
	}

	/// <summary>
	/// アイテムデータ追加
	/// </summary>
	/// <param name="info"></param>
	private void AddListItemData(UnityEngine.Object boxAsset, UI_PresentIcon.IconInfo info, int num = -1)
	{
		// Clones the template icon's parent, so the copy carries the whole icon hierarchy under
		// m_IconRoot.
		GameObject newIconObj = Instantiate(m_Icon.transform.parent.gameObject);
		newIconObj.transform.parent = m_IconRoot;
		newIconObj.transform.localScale = Vector3.one;
		newIconObj.transform.localPosition = Vector3.zero;

		// Activated before GetComponentInChildren because that call skips inactive objects by
		// default, and the template parent is hidden by Init.
		newIconObj.SetActive(true);
		UI_InfiniteRewardItem item = newIconObj.GetComponentInChildren<UI_InfiniteRewardItem>();
		item.SetPresent(info);
        item.SetNum( num );

        // Hidden again until the open phase.
        newIconObj.SetActive(false);
		TreasureBoxAnimation animation = new TreasureBoxAnimation(boxAsset, newIconObj);
		animationList.Add(animation);

		// Each change-sphere entry writes the same fixed message into the label.
		if ( info.type == UI_PresentIcon.IconInfo.Type.AdvancedJobItem && m_ItemMessage != null )
		{
			UILabel itemMsg = m_ItemMessage.GetComponent<UILabel>();
			if( itemMsg != null )
			{
				itemMsg.text = "チェンジスフィアを入手しました。";
			}
		}
	}

	/// <summary>
	/// Rewinds and hides the button dialog and hides the icon template; Setup calls this for every
	/// page, so the dialog stays hidden while the boxes animate.
	/// </summary>
	public void Init()
	{
		m_DialogAnimation.ResetToBeginning();
		m_DialogAnimation.gameObject.SetActive(false);
		m_Icon.transform.parent.gameObject.SetActive(false);
	}

	public void Open(Action onComplete = null)
	{
		// Only a non-null callback replaces the stored one, so Close's Open(null) for the next
		// page keeps the original callback.
		if (onComplete != null)
		{
			m_OnClose = onComplete;
		}

		Setup();

		StartCoroutine(StartTreasureBoxAnimation());
	}

	/// <summary>
	/// Per-slot layout for the open and result phases; resultScale is not serialized and is set by
	/// TreasureBoxAnimation.Setup.
	/// </summary>
	[System.Serializable]
	public class IconAnimationData
	{
		[Tooltip("開封演出時の表示位置")]
		public Vector3 openPosition;
		[NonSerialized]
		public float resultScale = 0.9f;
		[Tooltip("開封演出時後のスケール")]
		public float openScale;
		[Tooltip("結果を並べる時の表示位置")]
		public Vector3 resultPosition;
	}

	/// <summary>
	/// Pairs a box asset with its icon object; the box is instantiated only in Setup, so only the
	/// current page's boxes exist.
	/// </summary>
	public class TreasureBoxAnimation
	{
		private UnityEngine.Object boxAsset;
		public GameObject treasureBox;
		public GameObject icon;
		public IconAnimationData animationData;
		public TreasureBoxAnimation(UnityEngine.Object boxAsset, GameObject icon)
		{
			this.boxAsset = boxAsset;
			this.icon = icon;
		}

		private static readonly Vector3 OFFSET_BASE = new Vector3(0.0f, -80.0f, 0.0f);
		private static readonly Vector3 SCALE_BASE = new Vector3(1.0f, 1.0f, 1.0f);
		private static readonly Vector3 REVERSE_SCALE_BASE = new Vector3(-1.0f, 1.0f, 1.0f);

		public void Setup(IconAnimationData animationData, bool isSingle)
		{
			this.animationData = animationData;
			// An x scale of zero keeps the icon invisible while active; the open tween widens it.
			icon.transform.localScale = new Vector3(0.0f, animationData.openScale, 1.0f);
			// A single box's icon starts 160 units below openPosition, and each icon on a
			// multi-box page starts 80 below; the open tween raises it to openPosition.
			Vector3 offset = isSingle ? OFFSET_BASE * 2.0f : OFFSET_BASE;
			icon.transform.localPosition = animationData.openPosition + offset;
			this.animationData.resultScale = isSingle ? 1.0f : 0.9f;
			treasureBox = (GameObject)GameObject.Instantiate(boxAsset);
		}

		/// <summary>
		/// Counts the delay down with per-frame deltaTime, then plays OPEN. With duration 0.3 the
		/// unit is 0.1: x flips to -openScale in 0.1 s while the icon rises over 0.2 s, then from
		/// 0.1 s it scales to +openScale over 0.2 s, ending at 0.3 s.
		/// </summary>
		public IEnumerator PlayOpenAnimation(float duration, float delay, bool isShort)
		{
			float timer = delay;
			while (0.0f < timer)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			PlayTreasureBoxAnimationImpl("OPEN");

			icon.SetActive(true);
			if (!isShort)
			{
				float durationUnit = duration / 3.0f;

				TweenScale.Begin(icon, durationUnit, REVERSE_SCALE_BASE * animationData.openScale);
				TweenPosition.Begin(icon, durationUnit * 2.0f, animationData.openPosition);
				yield return new WaitForSeconds(durationUnit);
				TweenScale.Begin(icon, durationUnit * 2.0f, SCALE_BASE * animationData.openScale);
			}
			else
			{
				// The short path goes straight to the final scale and position in 0.2 s.
				TweenScale.Begin(icon, 0.2f, SCALE_BASE * animationData.openScale);
				TweenPosition.Begin(icon, 0.2f, animationData.openPosition);
			}
		}

		/// <summary>
		/// Waits out the delay in the same way, then optionally plays the sound and the DROP clip.
		/// </summary>
		public IEnumerator PlayDropAnimation(float delay, bool isPlaySound)
		{
			float timer = delay;
			while (0.0f < timer)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (isPlaySound)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_result_treasure, false);
			}

			PlayTreasureBoxAnimationImpl("DROP");
		}

		private void PlayTreasureBoxAnimationImpl(string clipName)
		{
            // Activated on every play, since Setup leaves the box hidden.
            treasureBox.SetActive(true);
			treasureBox.animation.Play(clipName);
		}

		/// <summary>
		/// Moves the icon into the result layout at resultScale (1.0 for a single box, 0.9 on
		/// multi-box pages).
		/// </summary>
		public void PlayResultIconAnimation(float duration)
		{
			icon.SetActive(true);
			TweenScale.Begin(icon, duration, SCALE_BASE * animationData.resultScale);
			TweenPosition.Begin(icon, duration, animationData.resultPosition);
		}

        /// <summary>
        /// Destroys both instances and drops the references, so a second call does nothing.
        /// </summary>
        public void Clear()
        {
            if (icon != null)
            {
                Destroy(icon);
                icon = null;
            }

            if (treasureBox != null)
            {
                Destroy(treasureBox);
                treasureBox = null;
            }

            boxAsset = null;

            animationData = null;
        }
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	private void Setup()
    {
		Init();
		
        // 今回表示するSPBOXデータの取得
        int startIndex = PAGE_NUM * currentPage;
        // Example: with 25 entries, page 2 starts at 20 and takes Min(10, 5) = 5 entries.
        currentAnimationList = animationList.GetRange(startIndex, Mathf.Min(PAGE_NUM, animationList.Count - startIndex));

		// More than one entry uses the multi pose and per-slot data; a lone entry uses the single
		// pose, and an empty page goes this way too and sets up nothing.
		if (1 < currentAnimationList.Count)
		{
			m_TreasureRoot.transform.localPosition = TREASURE_ROOT_MULTI_POSITION;
			m_TreasureRoot.transform.localRotation = TREASURE_ROOT_MULTI_ROTATION;
			for (int i = 0; i < currentAnimationList.Count; ++i)
			{
				currentAnimationList[i].Setup(m_IconAnimationMulti[i], false);
			}
		}
		else
		{
			m_TreasureRoot.transform.localPosition = TREASURE_ROOT_SINGLE_POSITION;
			m_TreasureRoot.transform.localRotation = TREASURE_ROOT_SINGLE_ROTATION;
			for (int i = 0; i < currentAnimationList.Count; ++i)
			{
				currentAnimationList[i].Setup(m_IconAnimationSingle, true);
			}
		}

		for (int i = 0; i < currentAnimationList.Count; i++)
		{
			Transform tr = currentAnimationList[i].treasureBox.transform;
			tr.parent = m_TreasureRoot.transform;
			// Boxes are scaled up 300 times under the root and moved, with their children, to the
			// named 3D UI layer.
			tr.localScale = new Vector3(300.0f, 300.0f, 300.0f);
			tr.localEulerAngles = Vector3.zero;
			Util.SetLayerInChildren(tr, LayerMask.NameToLayer("WCAT_UI (3D)"));

			float xPosition = 0.0f;
			float zPosition = 0.0f;
			// A lone box sits at the root's origin.
			if (currentAnimationList.Count == 1)
			{
				xPosition = 0.0f;
				zPosition = 0.0f;
			}
			else if (TREASURE_POSITION_DATA.GetLength(0) > i && TREASURE_POSITION_DATA.GetLength(1) >= 2)
			{
				xPosition = TREASURE_POSITION_DATA[i, 0];
				zPosition = TREASURE_POSITION_DATA[i, 1];
			}
			else
			{
				// Slots 5 to 9 remap i % 3 as 0→2, 1→1, 2→0, so x = 400 × (s − 1), and z = 450 ×
				// ((i − 1) / 3 + 1). Example: i=5 gives (-400,900), i=6 gives (400,900), i=7 gives
				// (0,1350), i=8 gives (-400,1350) and i=9 gives (400,1350), so with the table the
				// rows at 900 and 1350 hold three boxes each.
				int s = i;
				if (s % 3 == 0)
				{
					s = 2;
				}
				else if (s % 3 == 1)
				{
					s = 1;
				}
				else if (s % 3 == 2)
				{
					s = 0;
				}
				xPosition = X_GRID * ((s % 3) - 1);
				zPosition = Z_GRID * ((i - 1) / 3 + 1);
			}

			tr.localPosition = new Vector3(xPosition, Y_POSISION, zPosition);
			// Hidden until PlayTreasureBoxAnimationImpl activates it.
			tr.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 宝箱の出現アニメーションを開始
	/// </summary>
	private IEnumerator StartTreasureBoxAnimation()
	{
		// Waits until the slowest box has finished dropping.
		float waitSec = PlayDropAnimationAll(0.5f);
		yield return new WaitForSeconds(waitSec);

		if (!isShortAnim)
		{
			// The full path pauses 0.5 s after the open phase, then runs the result phase.
			waitSec = PlayOpenAnimationAll(0.3f, 0.5f);
			yield return new WaitForSeconds(waitSec + 0.5f);

			waitSec = PlayResultAnimation(0.2f);
			yield return new WaitForSeconds(waitSec);
		}
		else
		{
			// アニメーションスキップ
			PlayOpenShortAnimationAll();
		}

		// Next and Skip are shown while more pages remain; OK appears only on the last page.
		if (HasNext())
		{
			m_SkipButton.SetActive(true);
			m_NextButton.SetActive(true);
			m_OKButton.SetActive(false);
		}
		else
		{
			m_SkipButton.SetActive(false);
			m_NextButton.SetActive(false);
			m_OKButton.SetActive(true);
		}

		m_DialogAnimation.gameObject.SetActive(true);
		m_DialogAnimation.PlayForward();

        // Waits one frame after toggling the buttons before the grid repositions them.
        yield return null;

        m_ButtonGrid.Reposition();
    }

	private float PlayResultAnimation(float duration)
	{
		// The root moves only on multi-box pages; a single box keeps its pose.
		if (1 < currentAnimationList.Count)
		{
			TweenPosition.Begin(m_TreasureRoot, duration, TREASURE_ROOT_RESULT_POSITION);
			TweenRotation.Begin(m_TreasureRoot, duration, TREASURE_ROOT_RESULT_ROTATION);
		}

		for (int i = 0; i < currentAnimationList.Count; ++i)
		{
			currentAnimationList[i].PlayResultIconAnimation(duration);
		}

		return duration;
	}

	private float PlayOpenAnimationAll(float duration, float delay)
	{
		m_IconRoot.gameObject.SetActive(true);
		float sumDuration = 0.0f;
		for (int i = 0; i < currentAnimationList.Count; ++i)
		{
			// Icons are made active at once but stay invisible until their tweens widen them from
			// zero x scale.
			currentAnimationList[i].icon.SetActive(true);
			// Later slots wait less. Example: 4 entries with delay 0.5 get delays of 0.375, 0.25,
			// 0.125 and 0, so the last slot opens first.
			float currentDelay = delay * (1.0f - (float)(i + 1) / (float)(currentAnimationList.Count));
			StartCoroutine(currentAnimationList[i].PlayOpenAnimation(duration, currentDelay, /* isShortAnim */ false));
			// The result is duration + delay (0.8 s here) for any non-empty page, which covers the
			// largest per-icon delay.
			sumDuration = Mathf.Max(sumDuration, duration + delay);
		}

		return sumDuration;
	}

	private void PlayOpenShortAnimationAll()
	{
		m_IconRoot.gameObject.SetActive(true);
		for (int i = 0; i < currentAnimationList.Count; ++i)
		{
			currentAnimationList[i].icon.SetActive(true);
			StartCoroutine(currentAnimationList[i].PlayOpenAnimation(0.0f, 0.0f, /* isShortAnim */ true));
		}
	}

	private float PlayDropAnimationAll(float randomWaitSec)
	{
		// A lone box drops at once with no random stagger.
		if (currentAnimationList.Count < 2)
		{
			randomWaitSec = 0.0f;
		}

		float sumDuration = 0.0f;
		for (int i = 0; i < currentAnimationList.Count; ++i)
		{
			// Each box waits a random time in [0, randomWaitSec] before dropping.
			float delay = UnityEngine.Random.value * randomWaitSec;
			StartCoroutine(currentAnimationList[i].PlayDropAnimation(delay, i % cullingSE == 0));

			Animation anim = currentAnimationList[i].treasureBox.animation;
			// Returns the latest finish, DROP clip length plus delay, so the caller waits until
			// every box has landed.
			sumDuration = Mathf.Max(sumDuration, anim.GetClip("DROP").length + delay);
		}

		return sumDuration;
	}

    /// <summary>
    /// 現在のページを閉じる
    /// </summary>
    private void Close()
    {
        // The old page's objects are destroyed before the next page is set up.
        Clear();

        // 表示物がまだあるかを確認
        if ( HasNext() )
        {
            // あるなら次のページへ
            currentPage++;
            // Reruns Setup and the animation for the next slice; the null argument keeps
            // m_OnClose.
            Open(null);
        }
        else
        {
            // なければ終了
            if ( null != m_OnClose )
            {
                m_OnClose();
            }
            Destroy( this.gameObject );
        }
    }

    /// <summary>
    /// スキップで終了する
    /// </summary>
    private void CloseWithSkip()
    {
        // Clears only the current page; the remaining pages are never shown, and the callback and
        // destroy wait for the dialog to be dismissed.
        Clear();

        string mes = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SPBOX_SKIP);
        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, mes, ( result ) =>
        {
            // 終了を呼ぶ
            if ( m_OnClose != null )
            {
                m_OnClose();
            }
            Destroy( gameObject );
        },
            false );

    }


    /// <summary>
    /// 処理するアイテムがまだあるか
    /// </summary>
    /// <returns></returns>
    private bool HasNext()
    {
        // Example: with 25 entries page 0 and page 1 return true, and page 2 returns false because
        // 25 is not above 30.
        return animationList.Count > PAGE_NUM * ( currentPage + 1 );
    }

    /// <summary>
    /// ボタン押下時の処理
    /// </summary>
    /// <param name="button"></param>
    public void OnButton( GameObject button )
	{
		// Dispatched by the pressed GameObject's name; the page-close action runs once before
		// either close path and is then cleared.
		switch( button.name )
		{
		case "Button OK":
		case "Button Next":
			Util.SafeInvoke(m_nowPageOnClose);		// ページの閉じるときの処理を実行
			m_nowPageOnClose = null;

			Close();
			break;
		case "Button Skip":
			Util.SafeInvoke(m_nowPageOnClose);		// ページの閉じるときの処理を実行
			m_nowPageOnClose = null;

			CloseWithSkip();
			break;
		}
	}

	public static string GetSpBoxPath(int spDropId)
	{
		// Example: id 42 gives the prefix followed by "000042.prefab"; D6 pads with zeros to at
		// least six digits.
		return string.Format("{0}{1:D6}.prefab", PATH_SPBOX_HEADER, spDropId);
	}

	/// <summary>
	/// 現在のページの表示物を破棄
	/// </summary>
	private void Clear()
	{
		// animationList keeps these entries, but pages only move forward, so they are not
		// revisited.
		foreach (TreasureBoxAnimation animation in currentAnimationList)
		{
			animation.Clear();
		}
		currentAnimationList.Clear();
	}
}
