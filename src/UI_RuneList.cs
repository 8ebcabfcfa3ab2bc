/*
 * Lists rune items as one row per colour and passes row taps up through OnPushItem. Open destroys
 * the old rows, loads images for every rune in the list, and then stacks seven rows downward. Each
 * row is given the whole item list to pick its own colour from. If loading fails, the user can
 * retry or move to the fatal scene. The static helpers map item ids to colours through fixed id
 * ranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_RuneList : MonoBehaviour {

    public enum RuneType
    {
        RED,    //赤
        ORENGE, //橙
        YELLOW, //黄
        GREEN,  //緑
        BLUE,   //青
        PURPLE, //紫
        RAINBOW,//虹

        /// <summary>
        /// NUM counts the colours and bounds the row loop in Open.
        /// </summary>
        NUM,
    }

    /// <summary>
    /// Returns a display name for each colour, and an empty string for NUM or any other value.
    /// </summary>
    public static string GetRuneTypeName(RuneType runeType)
    {
        switch (runeType)
        {
            case RuneType.RED:
                return "赤のルーン";
            case RuneType.ORENGE:
                return "橙のルーン";
            case RuneType.YELLOW:
                return "黄のルーン";
            case RuneType.GREEN:
                return "緑のルーン";
            case RuneType.BLUE:
                return "青のルーン";
            case RuneType.PURPLE:
                return "紫のルーン";
            case RuneType.RAINBOW:
                return "虹のルーン";
        }

        return string.Empty;
    }

    /// <summary>
    /// Each colour spans a range of 20 ids, and the index is the offset divided by ten. For
    /// example, RED 100120 gives (100120-100110)/10 = 1, and in-between ids such as 100125 also
    /// give 1 through integer division. Ids outside the range, or NUM, give -1.
    /// </summary>
    public static int GetRuneIndex(RuneType runeType, int itemId)
    {
        switch (runeType)
        {
            case RuneType.RED:
                return (100110 <= itemId && itemId <= 100130) ? (itemId - 100110) / 10 : -1;
            case RuneType.ORENGE:
                return (100210 <= itemId && itemId <= 100230) ? (itemId - 100210) / 10 : -1;
            case RuneType.YELLOW:
                return (100310 <= itemId && itemId <= 100330) ? (itemId - 100310) / 10 : -1;
            case RuneType.GREEN:
                return (100410 <= itemId && itemId <= 100430) ? (itemId - 100410) / 10 : -1;
            case RuneType.BLUE:
                return (100510 <= itemId && itemId <= 100530) ? (itemId - 100510) / 10 : -1;
            case RuneType.PURPLE:
                return (100610 <= itemId && itemId <= 100630) ? (itemId - 100610) / 10 : -1;
            case RuneType.RAINBOW:
                return (200020 <= itemId && itemId <= 200040) ? (itemId - 200020) / 10 : -1;

        }
        return -1;
    }

    /// <summary>
    /// Uses the same seven ranges as GetRuneIndex, so this is true exactly when some colour yields
    /// an index other than -1.
    /// </summary>
    public static bool IsRune(int itemId)
    {
        if (100110 <= itemId && itemId <= 100130)
        {
            return true;//赤ルーン
        }
        if (100210 <= itemId && itemId <= 100230)
        {
            return true;//橙ルーン
        }
        if (100310 <= itemId && itemId <= 100330)
        {
            return true;//黄ルーン
        }
        if (100410 <= itemId && itemId <= 100430)
        {
            return true;//緑ルーン
        }
        if (100510 <= itemId && itemId <= 100530)
        {
            return true;//青ルーン
        }
        if (100610 <= itemId && itemId <= 100630)
        {
            return true;//紫ルーン
        }

        if (200020 <= itemId && itemId <= 200040)
        {
            return true;//虹ルーン
        }

        return false;
    }

    [SerializeField] UIPanel m_PanelItemList;
    [SerializeField] UILabel m_LabelItemNotFound;

    /// <summary>
    /// Rows start at y=230 and step 180 down, so row 6 sits at 230-1080 = -850.
    /// </summary>
    Vector3 m_RowPositionOffset = Vector3.up * 230f;
    Vector3 m_RowPositionMargin = Vector3.down * 180f;

    private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
    private List<UI_RuneListRow> m_RuneListRows = new List<UI_RuneListRow>();

    public System.Action<ItemModel.Param> OnPushItem;

    public void Open(List<ItemModel.Param> items)
    {
        m_Items = items;

        foreach (var row in m_RuneListRows)
        {
            GameObject.Destroy(row.gameObject);
        }
        m_RuneListRows.Clear();
        m_LabelItemNotFound.gameObject.SetActive(false);

        this.LoadResouces(
            (textures) => 
            {
                // A row is built for every colour, whether or not any item matches it.
                for (int i = 0; i < (int)RuneType.NUM; i++)
                {
                    var rowObj = Instantiate(Resources.Load("UI/Prefabs/UI_RuneListRow")) as GameObject;
                    rowObj.transform.parent = m_PanelItemList.transform;
                    rowObj.transform.localScale = Vector3.one;
                    rowObj.transform.localPosition = m_RowPositionOffset + m_RowPositionMargin * i;

                    var row = rowObj.GetComponent<UI_RuneListRow>();

                    row.SetItems((RuneType)i, m_Items, textures);
                    // OnPushItemInRow reads OnPushItem at tap time, so subscribers added later
                    // still get the taps.
                    row.OnPushItem = OnPushItemInRow;

                    m_RuneListRows.Add(row);
                }

                // Shown once loaded when the list holds no rune.
                m_LabelItemNotFound.gameObject.SetActive(!m_Items.Any(w => IsRune(w.iId)));
            }
        );
    }

	public void RefreshItems (List<ItemModel.Param> items) {

        m_Items = items;

		// Before Open's load completes the row list is empty, so a call at that point only
		// replaces m_Items.
		foreach (var row in m_RuneListRows)
        {
            row.RefreshItems(m_Items);
        }
	}

	void OnPushItemInRow (ItemModel.Param item) {

        if (OnPushItem != null)
        {
            OnPushItem(item);
        }
	}
	
    public void Close()
    {

    }

    void LoadResouces(
        System.Action<Dictionary<string, Texture2D>> onComplete)
    {
        var paths = m_Items
            .Where(w=>IsRune(w.iId))
            .Select(w => w.GetImagePath())
            .ToList();
        
        Singleton<ResourceManager>.I.LoadAsyncRequest(
            paths, this,
            (assets) => {
                if (assets.Error != Error.None) {
                    Singleton<UIManager>.I.CommonUI
                        .OpenDialog(Dialog.Type.YesNo,
                                    assets.Error,
                                    (sel) => {
                        if (sel == Dialog.Result.Yes) {
                            // The retry recomputes the paths from m_Items and keeps the same
                            // callback.
                            this.LoadResouces(onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                var textures = new Dictionary<string, Texture2D>();

                foreach (var path in paths) {
                    // Add throws if two rune items share an image path.
                    textures.Add(path, assets.results[path].asset as Texture2D);
                }

                onComplete(textures);
            }
        );
    }
}
