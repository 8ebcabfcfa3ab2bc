/*
 * Shows one item tile with its preloaded image and count, and reports presses of "Button Item"
 * through OnPushItem. The texture map is kept so that RefreshItem can reapply a new item without
 * loading again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_OtherItemListItem : MonoBehaviour
{
    [SerializeField] UILabel m_LabelNum;
    [SerializeField] UITexture m_ItemTexture;

    ItemModel.Param m_Item;
    Dictionary<string, Texture2D> m_Textures;

    public System.Action<ItemModel.Param> OnPushItem;

    public void SetItem(ItemModel.Param item, Dictionary<string, Texture2D> textures)
    {
        m_Textures = textures;
        m_Item = item;

        // A missing path only logs a warning and leaves the texture as it was.
        if (textures.ContainsKey(m_Item.GetImagePath()))
        {
            m_ItemTexture.gameObject.SetActive(true);
            m_ItemTexture.mainTexture = textures[m_Item.GetImagePath()];
        }
        else
        {
            Debug.LogWarning("no texture" + m_Item.GetImagePath());
        }


        // Counts above 9999 are capped in the text: 12000 shows ×9999+ and 42 shows ×42.
        m_LabelNum.text = (m_Item.num > 9999)
            ?"×9999+"
            :"×" + m_Item.num;
    }

    public ItemModel.Param GetItem()
    {
        return m_Item;
    }

    //数だけの変更
    public void RefreshItem(ItemModel.Param item)
    {
        SetItem(item, m_Textures);
    }

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Item":
                if (m_Item != null && OnPushItem != null)
                {
                    OnPushItem(m_Item);
                }
                break;
        }
    }
}
