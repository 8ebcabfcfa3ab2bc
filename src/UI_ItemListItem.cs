/*
 * Fills one item row with a name, a formatted count and an asynchronously loaded image. Button
 * presses are forwarded to m_OnClick with the row itself, so the owner can read m_Item.
 */
using UnityEngine;

public class UI_ItemListItem : MonoBehaviour
{
    [SerializeField] UILabel m_LabelName;
    [SerializeField] UILabel m_LabelNum;
    [SerializeField] UITexture m_TextureImage;
    
    public System.Action<UI_ItemListItem> m_OnClick;
    public ItemModel.Param m_Item;

	public void Setup (ItemModel.Param item) {

        m_Item = item;
        m_LabelName.text = item.name;
        m_LabelNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), item.num);

        // The image stays hidden until its load completes, so a row that is set up again does not
        // show the old texture in the meantime.
        m_TextureImage.mainTexture = null;
        m_TextureImage.gameObject.SetActive(false);

        Singleton<ResourceManager>.I.LoadAsyncRequest(
            item.GetImagePath(), this,
            (ass) => {
                // Guards against the texture component having been destroyed before the load
                // returns.
                if (m_TextureImage) {
                    m_TextureImage.mainTexture = ass.asset as Texture2D;
                    m_TextureImage.gameObject.SetActive(true);
                }
            }
        );
	}

    public void OnButton(GameObject buttonObj)
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

}
