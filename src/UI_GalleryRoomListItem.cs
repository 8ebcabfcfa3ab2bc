using UnityEngine;

/// <summary>
/// One room's button in the gallery's room list.
/// </summary>
public class UI_GalleryRoomListItem : MonoBehaviour {

  [SerializeField] private UILabel m_LabelRoomNo;
  [SerializeField] private GameObject m_ObjCurrent;

  private int m_RoomNo;
  private System.Action<int> m_OnButton;

  public void Open( int roomNo, bool isCurrent, System.Action<int> onButton ) {
    m_RoomNo = roomNo;
    m_OnButton = onButton;
    m_LabelRoomNo.text = roomNo.ToString();
    // Only the room the player is in is marked.
    m_ObjCurrent.SetActive( isCurrent );
  }

  public void OnButton( GameObject buttonObj ) {
    if ( m_OnButton != null ) {
      m_OnButton( m_RoomNo );
    }
  }
}
