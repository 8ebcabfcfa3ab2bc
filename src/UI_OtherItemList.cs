/*
 * Lays out items from a fixed id set as a grid of tiles and passes tile taps up through
 * OnPushItem. Open destroys the existing tiles, and the grid is built only after LoadResouces has
 * fetched every matching image in one batch. Tiles are sorted by id, four to a row. If loading
 * fails, a yes/no dialog either retries or leaves for the fatal scene. RefreshItems updates the
 * existing tiles in place, and the shop opened from OnButton calls it when a purchase completes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_OtherItemList : MonoBehaviour
{
    /// <summary>
    /// Only items whose id appears here get tiles; the check is a linear Contains.
    /// </summary>
    static int[] OtherItemIds = new int[]
    {
        300110,
        300210,
        300310,
        300610,
        400420,
        500530,
    };

    public static bool IsOtherItem(int itemId)
    {
        return OtherItemIds.Contains(itemId);
    }

    [SerializeField] UIPanel m_PanelItemList;
    [SerializeField] UILabel m_LabelItemNotFound;

    private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
    private List<UI_OtherItemListItem> m_ListItems = new List<UI_OtherItemListItem>();

    /// <summary>
    /// The first tile sits at (-225, 230), and each tile moves 150 right per column and 180 down
    /// per row.
    /// </summary>
    Vector3 m_ItemPosOffset = new Vector3(-225f, 230f, 0f);
    Vector3 m_ItemPosMarginX = Vector3.right * 150f;
    Vector3 m_ItemPosMarginY = Vector3.down * 180f;
    
    int m_ItemColNum = 4;

    public System.Action<ItemModel.Param> OnPushItem;


    public void Open(List<ItemModel.Param> items)
    {
        m_Items = items;

        foreach (var item in m_ListItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_ListItems.Clear();
        m_LabelItemNotFound.gameObject.SetActive(false);

        this.LoadResouces(
            (textures) => 
            {
                var _items = m_Items.Where(w => IsOtherItem(w.iId)).OrderBy(w=>w.iId).ToArray();
                for (int i = 0; i < _items.Length; i++)
                {
                    // Example: index 5 gives row 1, col 1, so the tile lands at (-225+150,
                    // 230-180) = (-75, 50).
                    int row = i / m_ItemColNum;
                    int col = i % m_ItemColNum;

                    var obj = Instantiate(Resources.Load("UI/Prefabs/UI_OtherItemListItem")) as GameObject;
                    obj.transform.parent = m_PanelItemList.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * col + m_ItemPosMarginY * row;

                    var uiItem = obj.GetComponent<UI_OtherItemListItem>();

                    uiItem.SetItem(_items[i], textures);
                    // The outer OnPushItem is read at tap time, so handlers assigned after Open
                    // still receive taps.
                    uiItem.OnPushItem = (_item) =>
                    {
                        if (OnPushItem != null)
                        {
                            OnPushItem(_item);
                        }
                    };

                    m_ListItems.Add(uiItem);
                }

                // Shown once loaded when none of the ids is in the list.
                m_LabelItemNotFound.gameObject.SetActive(_items.Length == 0);
            }
        );
    }

	public void RefreshItems (List<ItemModel.Param> items) {

        m_Items = items;

		foreach (var item in m_ListItems)
        {
            var _itemData = item.GetItem();
            // Tiles whose item is null or missing from the new list keep their old data, and new
            // ids get no tile until Open runs again.
            if (_itemData == null) continue;

            var _item = items.Find(o=>o.iId == _itemData.iId);
            if (_item == null) {
                continue;
            }

            item.RefreshItem(_item);
        }
	}

    public void Close()
    {

    }

    void LoadResouces(
        System.Action<Dictionary<string, Texture2D>> onComplete)
    {
        // Paths come from whatever m_Items holds when this runs, so a retry recomputes them.
        var paths = m_Items
            .Where(w=>IsOtherItem(w.iId))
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
                            // The retry passes the same callback, so the grid is built only once,
                            // on the first successful load.
                            this.LoadResouces(onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                var textures = new Dictionary<string, Texture2D>();

                foreach (var path in paths) {
                    // Add throws if two matching items share an image path.
                    textures.Add(path, assets.results[path].asset as Texture2D);
                }

                onComplete(textures);
            }
        );
    }

    public void OnButton(GameObject buttonObj)
    {
        switch(buttonObj.name)
        {
            case "Button Items":
                {
                    // The shop's purchase callback feeds the returned list into RefreshItems so
                    // the counts here update.
                    var obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
                    obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;

                    var script = obj.GetComponent<UI_ItemShop>();
                    script.m_OnRequestBuyComplete = (resultItems) =>
                    {
                        RefreshItems(resultItems);
                    };
                }
                break;

            case "Terms1":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal);
                break;
            case "Terms2":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori);
                break;

            case "Terms3":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai);
                break;

        }

    }
}
