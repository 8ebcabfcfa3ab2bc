/*
 * Loads and plays a cut scene in which several characters perform named actions, optionally under
 * a camera animation and in front of background objects. A caller passes a Data to Initialize,
 * registers callbacks with AddListener and calls StartLoad. The _Load coroutine then runs five
 * loading stages one after another and fires load-complete when they finish. After that, Setup
 * attaches the actions and builds the camera and backgrounds, and Play starts everything and fires
 * play-complete once the camera animation stops. Disabling or destroying the component interrupts
 * any running coroutine, fires that coroutine's callback, and tears down the camera, the created
 * characters and the backgrounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ActionCutScene : MonoBehaviour
{
    public static class Delegates
    {
        public delegate void LoadComplete();
        public delegate void PlayComplete();
    }
    /// <summary>
    /// Describes the cut scene. A unit whose player is null gets a character created for it during
    /// loading. A unit that already has a player uses that player as given.
    /// </summary>
    public class Data
    {
        public List<Unit> units = new List<Unit>();
        public string cameraAnimPath;
        public List<string> backgroundPathList = new List<string>();
        public List<string> logoPathList = new List<string>();

        public class Unit
        {
            public UnitModel.Param unit;
            public string actionName;
            public Player player;
        }
    }

    /// <summary>
    /// Exists only when Setup found a non-empty camera animation path. _Play waits on it to decide
    /// when playback has ended.
    /// </summary>
    private CameraAnimePlayer m_CameraAnim;
    private Delegates.LoadComplete m_OnLoadComplete;
    private Delegates.PlayComplete m_OnPlayComplete;
    private Coroutine m_LoadCoroutine;
    private Coroutine m_PlayCoroutine;
    /// <summary>
    /// Holds only the characters this component created, so DestroyObject depops those and leaves
    /// players supplied through Data alone.
    /// </summary>
    private List<Player> m_CreatePlayerList = new List<Player>();
    private GameObject m_CameraObj;
    /// <summary>
    /// Filled in Setup with the background instances that were parented, and emptied by
    /// DestroyObject.
    /// </summary>
    public List<GameObject> m_BackgroundObjList = new List<GameObject>();

    //-------------------------------------------------
    // アクセサ
    //-------------------------------------------------

    public Data AnimData { get; private set; }

    //-------------------------------------------------
    // 公開関数
    //-------------------------------------------------

    public void Initialize(Data data)
    {
        AnimData = data;
    }

    /// <summary>
    /// The callbacks are combined with +=, so registering the same pair twice makes each of them
    /// fire twice. RemoveListener takes one registration away.
    /// </summary>
    public void AddListener(
        Delegates.LoadComplete loadComplete,
        Delegates.PlayComplete playComplete
    )
    {
        m_OnLoadComplete += loadComplete;
        m_OnPlayComplete += playComplete;
    }

    public void RemoveListener(
        Delegates.LoadComplete loadComplete,
        Delegates.PlayComplete playComplete
    )
    {
        m_OnLoadComplete -= loadComplete;
        m_OnPlayComplete -= playComplete;
    }

    /// <summary>
    /// アセットを読み込む
    /// </summary>
    public void StartLoad()
    {
        // Stopping the previous load first keeps a single load coroutine running. This path does
        // not fire load-complete for the interrupted load, unlike Stop.
        StopLoad();
        m_LoadCoroutine = StartCoroutine(_Load());
    }

    /// <summary>
    /// 読み込みを中止する
    /// </summary>
    bool StopLoad()
    {
        // Returns true only when a load was actually interrupted, which Stop uses to decide
        // whether load-complete still needs to fire.
        if (m_LoadCoroutine != null)
        {
            StopCoroutine(m_LoadCoroutine);
            m_LoadCoroutine = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// アセット読み込みを実行する
    /// </summary>
    IEnumerator _Load()
    {
        // キャラクター類
        {
            // Each stage sets its flag from the loader's callback, and the coroutine polls once
            // per frame. If a loader never calls back, loading never reaches the next stage.
            bool isFinished = false;
            LoadAndCreateCharacter(() => { isFinished = true; });
            while (!isFinished)
            {
                yield return null;
            }
        }

        // Action names stay in unit order with duplicates kept. The effect, SE and motion stages
        // below each receive this same array.
        string[] actNames = AnimData.units.Select(o => o.actionName).ToArray();

        // アクション類
        {
            bool isFinished = false;
            LoadEffect(actNames, () => { isFinished = true; });
            while (!isFinished)
            {
                yield return null;
            }
        }
        {
            bool isFinished = false;
            LoadSe(actNames, () => { isFinished = true; });
            while (!isFinished)
            {
                yield return null;
            }
        }
        {
            bool isFinished = false;
            LoadMotion(actNames, () => { isFinished = true; });
            while (!isFinished)
            {
                yield return null;
            }
        }

        // その他
        {
            bool isFinished = false;
            LoadOtherAssets(() => { isFinished = true; });
            while (!isFinished)
            {
                yield return null;
            }
        }

        // The handle is cleared before the callback, so a Stop or a new load started from inside
        // the callback neither fires load-complete again nor loses its handle.
        m_LoadCoroutine = null;
        Util.SafeInvoke(m_OnLoadComplete);
    }

    // キャラを読み込んで生成する
    private void LoadAndCreateCharacter(Action onComplete)
    {
        // キャラクターを読み込む
        List<UnitModel.Param> characterParams = AnimData.units.Where(o => o.player == null).Select(o => o.unit).ToList();
        // Only units without a player are requested. OnClompeleCharacterLoad matches the returned
        // array to those units by index.
        Singleton<CharacterManager>.I.LoadAndCreateDirectCharacter(
            characterParams,
            LayerMask.NameToLayer("Default"),
            (Player[] players) => 
            {
                OnClompeleCharacterLoad(players);
                Util.SafeInvoke(onComplete);
            }
        );
    }

    // 生成したキャラを割り当てる
    private void OnClompeleCharacterLoad(Player[] players)
    {
        // Repeats the same null-player filter before any player is assigned, so units[i] is the
        // unit that players[i] was requested for. This relies on the loader returning one player
        // per requested unit, in the same order.
        Data.Unit[] units = AnimData.units.Where(o => o.player == null).ToArray();
        for (int i = 0; i < units.Length; ++i)
        {
            units[i].player = players[i];
            // Passing false keeps the character's local transform, so it ends up positioned
            // relative to the cut scene object.
            units[i].player.transform.SetParent(transform, false);
        }

        // Every returned player is recorded so that DestroyObject can depop it later.
        m_CreatePlayerList.AddRange(players);
    }

    // エフェクトを読み込む
    void LoadEffect(string[] actNames, Action onComplete)
    {
        // Actions that do not load as an ActionObjectTable contribute nothing. Distinct requests
        // shared ids only once; for example, two actions both using effect 12 load it a single
        // time.
        List<int> effects = new List<int>();
        for (int i = 0; i < actNames.Length; ++i)
        {
            var actName = actNames[i];
            // アクション
            ActionObjectTable act = Singleton<CharacterManager>.I.LoadAction(actName) as ActionObjectTable;
            if (null != act)
            {
                effects.AddRange(act.GetEffectIds());
            }
        }

        var effectIds = effects.Distinct().ToArray();
        var effectPaths = EffectManager.EffectIdsToBundles(effectIds);
        Singleton<EffectManager>.I.LoadSplitBundleAsyncFromPathList(effectPaths, () =>
        {
            Util.SafeInvoke(onComplete);
        });
    }

    // SEを読み込む
    void LoadSe(string[] actNames, Action onComplete)
    {
        List<string> seNameList = new List<string>();
        for (int i = 0; i < actNames.Length; ++i)
        {
            var actName = actNames[i];
            // アクション
            ActionObjectTable act = Singleton<CharacterManager>.I.LoadAction(actName) as ActionObjectTable;
            if (null != act)
            {
                // Appends into the shared list, so names used by several actions appear more than
                // once.
                act.GetSeNameList(seNameList);
            }
        }

        List<string> seAssetPathList = new List<string>();
        int seNameCount = seNameList.Count;
        for (int j = 0; j < seNameCount; j++)
        {
            // Only names for which IsMatchExclusionRegex returns true are turned into asset paths
            // and loaded.
            if (Singleton<SoundManager>.I.IsMatchExclusionRegex(seNameList[j]))
            {
                string assetPath = AssetModel.Sound.GetAssetPath(seNameList[j]);
                seAssetPathList.Add(assetPath);
            }
        }

        // The same path list is passed as both arguments, as two separate arrays.
        Singleton<SoundManager>.I.AdditiveLoadQuestSeBundle(seAssetPathList.ToArray(), seAssetPathList.ToArray(), () =>
        {
            Util.SafeInvoke(onComplete);
        });
    }

    // モーションを読み込む
    void LoadMotion(string[] actNames, Action onComplete)
    {
        // The HashSet drops repeated animation paths across actions. The loaded ActionObjectTable
        // serves only as an existence check here; the motion names come from CardModel.
        HashSet<string> motionNames = new HashSet<string>();
        for (int i = 0; i < actNames.Length; ++i)
        {
            var actName = actNames[i];
            // アクション
            ActionObjectTable act = Singleton<CharacterManager>.I.LoadAction(actName) as ActionObjectTable;
            if (null != act)
            {
                List<string> motionNameList = CardModel.Param.GetMotionNameFromActionId(actNames[i], 0);
                for (int j = 0; j < motionNameList.Count; j++)
                {
                    motionNames.Add(CharacterManager.GetPlayerAnimationPath(motionNameList[j]));
                }
            }
        }
        // The loaded asset in the callback is ignored; only the completion is reported.
        Singleton<ResourceManager>.I.LoadAsyncRequest(
            motionNames.ToList<string>(),
            Singleton<CharacterManager>.I,
            (AssetsModel asset) =>
            {
                Util.SafeInvoke(onComplete);
            },
            true,
            false,
            true
        );
    }

    // その他のアセットを読み込む
    void LoadOtherAssets(Action onComplete)
    {
        // 画像
        List<string> resourcePathList = new List<string>();
        // The camera animation, backgrounds and logos go into one request, and a null or empty
        // camera path is left out. Logos are loaded but never instantiated by Setup.
        if (!string.IsNullOrEmpty(AnimData.cameraAnimPath))
        {
            resourcePathList.Add(AnimData.cameraAnimPath);
        }
        if (AnimData.backgroundPathList.Count > 0)
        {
            resourcePathList.AddRange(AnimData.backgroundPathList);
        }
        if (AnimData.logoPathList.Count > 0)
        {
            resourcePathList.AddRange(AnimData.logoPathList);
        }

        ResourceManager resourceManager = Singleton<ResourceManager>.I;
        resourceManager.LoadAsyncRequest(
            resourcePathList,
            Singleton<StageManager>.I,
            (AssetsModel asset) =>
            {
                Util.SafeInvoke(onComplete);
            },
            true,
            false,
            true
        );
    }

    /// <summary>
    /// 読み込んだ素材を利用し再生の準備をする
    /// </summary>
    public void Setup()
    {
        // アクションの設定
        for (int i = 0; i < AnimData.units.Count; i++)
        {
            // Needs load-complete to have fired first, because units created during loading only
            // receive their player in OnClompeleCharacterLoad.
            Singleton<CharacterManager>.I.AttachPlayerAction(AnimData.units[i].player, AnimData.units[i].actionName);
        }

        // カメラアニメの設定
        if (!string.IsNullOrEmpty(AnimData.cameraAnimPath))
        {
            // The camera component is kept in the field even when instantiation below fails. In
            // that case SetAnim is never called, but _Play still plays and waits on the component.
            m_CameraAnim = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
            m_CameraObj = Instantiate(Singleton<ResourceManager>.I.Load(AnimData.cameraAnimPath)) as GameObject;
            if (m_CameraObj != null)
            {
                m_CameraObj.transform.SetParent(this.transform, false);
                // With auto-destroy turned off, DestroyObject is what restores the camera
                // transform and destroys this component.
                m_CameraAnim.IsAutoDestroy = false;
                m_CameraAnim.SetAnim(m_CameraObj);
            }
        }

        // 背景の設定

        for (int i = 0; i < AnimData.backgroundPathList.Count; i++)
        {
            string imagePath = AnimData.backgroundPathList[i];
            // Only instances that are GameObjects are parented and tracked for destruction.
            GameObject backgroundObj = Instantiate(Singleton<ResourceManager>.I.Load(imagePath)) as GameObject;
            if (backgroundObj != null)
            {
                backgroundObj.transform.SetParent(this.transform, false);
                m_BackgroundObjList.Add(backgroundObj);
            }
        }
    }

    /// <summary>
    /// 再生する
    /// </summary>
    public void Play()
    {
        // Restarting stops the previous playback without firing play-complete for it.
        StopPlay();
        m_PlayCoroutine = StartCoroutine(_Play());
    }

    /// <summary>
    /// 再生を中止する
    /// </summary>
    bool StopPlay()
    {
        if (m_PlayCoroutine != null)
        {
            StopCoroutine(m_PlayCoroutine);
            m_PlayCoroutine = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// アセット再生を実行する
    /// </summary>
    IEnumerator _Play()
    {
        // 再生
        if (m_CameraAnim != null)
        {
            m_CameraAnim.Play();
        }
        // Every unit starts its action in the same frame, right after the camera animation starts.
        for (int i = 0; i < AnimData.units.Count; i++){
            AnimData.units[i].player.PlayActionPath(AnimData.units[i].actionName);
        }

        // 終了待ち
        while (m_CameraAnim != null && m_CameraAnim.IsPlaying())
        {
            yield return null;
        }

        // The handle is cleared before the callback, matching _Load.
        m_PlayCoroutine = null;
        Util.SafeInvoke(m_OnPlayComplete);
    }

    /// <summary>
    /// 再生を完了させる
    /// </summary>
    private void Stop()
    {
        // A callback fires only for a coroutine that was actually interrupted, so listeners of an
        // unfinished load or play still hear back. Runs that already finished fired their callback
        // on their own.
        if (StopLoad())
        {
            Util.SafeInvoke(m_OnLoadComplete);
        }

        if (StopPlay())
        {
            Util.SafeInvoke(m_OnPlayComplete);
        }
    }

    // 生成したオブジェクトを破棄する
    void DestroyObject()
    {
        // The camera transform is returned before the component that moved it is destroyed.
        if (m_CameraAnim != null)
        {
            m_CameraAnim.ReturnBackCameraTransform();
            Destroy(m_CameraAnim);
            m_CameraAnim = null;
        }

        if (m_CameraObj != null)
        {
            Destroy(m_CameraObj);
            m_CameraObj = null;
        }

        for (int i = 0; i < m_CreatePlayerList.Count; ++i)
        {
            // Only characters created by this component are depopped; players supplied in Data are
            // untouched.
            m_CreatePlayerList[i].DepopCharacter(m_CreatePlayerList[i], true);
        }
        m_CreatePlayerList.Clear();

        for (int i = 0; i < m_BackgroundObjList.Count; ++i)
        {
            Destroy(m_BackgroundObjList[i]);
        }
        m_BackgroundObjList.Clear();
    }

    //-------------------------------------------------
    // MonoBehavior関数
    //-------------------------------------------------

    void OnDisable()
    {
        // When destruction follows disabling, the second call finds no handles and empty lists, so
        // nothing is stopped, fired or destroyed twice.
        Stop();
        DestroyObject();
    }

    void OnDestroy()
    {
        Stop();
        DestroyObject();
    }
}
