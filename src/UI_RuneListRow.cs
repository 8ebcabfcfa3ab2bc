using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One rune color's row: the color's name, then its runes, each in its slot by
/// UI_RuneList.GetRuneIndex.
/// </summary>
public class UI_RuneListRow : MonoBehaviour
{
    [SerializeField] UILabel m_LabelName;

    Vector3 m_ItemPosOffset = new Vector3(-150f, 0f, 0f);
    Vector3 m_ItemPosMarginX = Vector3.right * 150f;

    private List<UI_OtherItemListItem> m_ListItems = new List<UI_OtherItemListItem>();

    public System.Action<ItemModel.Param> OnPushItem;

    /// <summary>
    /// Picks this color's runes out of all the items; a slot with no rune stays empty.
    /// </summary>
    public void SetItems(UI_RuneList.RuneType runeType, List<ItemModel.Param> items, Dictionary<string, Texture2D> textures)
    {
        m_LabelName.text = UI_RuneList.GetRuneTypeName(runeType);

        foreach (var item in m_ListItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_ListItems.Clear();

        foreach (var item in items)
        {
            int index = UI_RuneList.GetRuneIndex(runeType, item.iId);
            if (index < 0) continue;

            var obj = Instantiate(Resources.Load("UI/Prefabs/UI_OtherItemListItem")) as GameObject;
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            // Example: slot 2 sits at x = 150.
            obj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * index;

            var uiItem = obj.GetComponent<UI_OtherItemListItem>();
            uiItem.SetItem(item, textures);
            uiItem.OnPushItem = (_item) =>
            {
                if (OnPushItem != null)
                {
                    OnPushItem(_item);
                }
            };

            m_ListItems.Add(uiItem);
        }
    }

    /// <summary>
    /// Updates the counts of the runes shown; a rune missing from the list keeps its count.
    /// </summary>
    public void RefreshItems(List<ItemModel.Param> items)
    {
        foreach (var item in m_ListItems)
        {
            var _itemData = item.GetItem();
            var _item = items.Find(o => o.iId == _itemData.iId);
            if (_item == null) continue;

            item.RefreshItem(_item);
        }
    }
}
