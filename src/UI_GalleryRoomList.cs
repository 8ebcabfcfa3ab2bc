/*
 * Shows one button per room, from 0 through the player's highest room number, and marks the
 * current room; each button hands its number to the callback given to Open.
 */
using UnityEngine;

public class UI_GalleryRoomList : MonoBehaviour {

  [SerializeField] private GameObject itemPrefab;
  [SerializeField] private UIGrid m_grid;

  public void Open( System.Action<int> onButton, int currentRoomNo ) {
    gameObject.SetActive( true );

    CreateGalleryRoomItems( onButton, currentRoomNo );
  }


  void CreateGalleryRoomItems( System.Action<int> onButton, int currentRoomNo ) {
    // Buttons of an earlier Open leave the grid first, so a reopen never adds a second set.
    foreach ( UI_GalleryRoomListItem old in m_grid.GetComponentsInChildren<UI_GalleryRoomListItem>( true ) ) {
      // Detached first because Destroy only takes effect at frame end, so Reposition would
      // otherwise still lay out the old buttons.
      old.transform.parent = null;
      Destroy( old.gameObject );
    }
    int n = GlobalDataManager.I.m_Player.town.roomMaxNo;
    // All buttons fit on one row: a roomMaxNo of 3 gives four buttons, rooms 0 to 3.
    m_grid.maxPerLine = n + 1;
    for ( int i = 0; i < n + 1; i++ ) {
      GameObject item = Instantiate( itemPrefab ) as GameObject;
      item.transform.parent = m_grid.transform;
      item.transform.localPosition = Vector3.zero;
      item.transform.localScale = Vector3.one;
      item.GetComponent<UI_GalleryRoomListItem>().Open(
          i, i == currentRoomNo, onButton );
    }
    m_grid.Reposition();
  }

  private void OnClickClose() {
    // Hiding keeps the buttons; the next Open replaces them.
    gameObject.SetActive( false );
  }
}
