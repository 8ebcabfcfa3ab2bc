/*
 * Checks the item, rune and gallery list prefabs. It covers which items each list shows, where
 * rows and slots are placed, how counts are formatted and refreshed, and how clicks and failed
 * image loads are reported. Each prefab is instantiated under the system UI camera and filled
 * through Open. The test then waits with RunUntil, because entries appear only after their images
 * load from Server. Pushed items are collected through OnPushItem into a shared list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemListTests : EngineTest
{
	private readonly List<ItemModel.Param> m_Pushed = new List<ItemModel.Param>();

	public ItemListTests() : base(true) { }

	private static ItemModel.Param Item(int id, int num)
	{
		return new ItemModel.Param { iId = id, name = "item " + id, num = num };
	}

	private static T Open<T>(string prefab) where T : Component
	{
		var obj = Object.Instantiate(Resources.Load(prefab)) as GameObject;
		// The shop opened by Button Items is later looked up under this same camera.
		obj.transform.parent = UIManager.I.SystemGUICamera.transform;
		return obj.GetComponent<T>();
	}

	private static UI_OtherItemListItem[] Shown(Component list)
	{
		return list.GetComponentsInChildren<UI_OtherItemListItem>();
	}

	private static string Count(UI_OtherItemListItem item)
	{
		// Reads the first label in the entry, which holds the "×n" count.
		return item.GetComponentInChildren<UILabel>().text;
	}

	[Fact]
	public void OtherItemsShowsOnlyItsIdsSortedFourARowWithCappedCountsAndReportsAPush()
	{
		var list = Open<UI_OtherItemList>("UI/Prefabs/UI_OtherItemList");
		list.OnPushItem = m_Pushed.Add;
		// Of the eight ids, 100120 (a RED rune) and 999001 are left out, and the rest appear
		// sorted ascending whatever the input order.
		list.Open(new List<ItemModel.Param> { Item(500530, 3), Item(300110, 10000), Item(100120, 4), Item(400420, 9999), Item(300210, 1), Item(999001, 2), Item(300610, 7), Item(300310, 5) });
		Assert.True(EngineLoop.RunUntil(() => Shown(list).Length > 0, 5f));

		Assert.Equal(new[] { 300110, 300210, 300310, 300610, 400420, 500530 }, Shown(list).Select(i => i.GetItem().iId));
		// Four entries per row at x −225, −75, 75 and 225, with rows 180 apart from y 230, so the
		// sixth entry (row 1, column 1) sits at (−75, 50).
		Assert.Equal(new Vector3(-225, 230, 0), Shown(list)[0].transform.localPosition);
		Assert.Equal(new Vector3(225, 230, 0), Shown(list)[3].transform.localPosition);
		Assert.Equal(new Vector3(-75, 50, 0), Shown(list)[5].transform.localPosition);
		// Counts above 9999 are capped: 10000 shows "×9999+", while 9999 shows as is.
		Assert.Equal("×9999+", Count(Shown(list)[0]));
		Assert.Equal("×9999", Count(Shown(list)[4]));
		Assert.Equal("Item/item_300210.png", Shown(list)[1].GetComponentInChildren<UITexture>().mainTexture.name);

		// The second item button belongs to 300210, the second entry in sorted order.
		Click("Button Item", 2);
		Assert.Equal(300210, m_Pushed.Single().iId);
		Assert.True(UI_OtherItemList.IsOtherItem(500530));
		// 300120 is rejected though 300110 and 300210 are accepted, so the check is not a range
		// over the 300000s.
		Assert.False(UI_OtherItemList.IsOtherItem(300120));
	}

	[Fact]
	public void RefreshTheShopsPurchaseAndTheTermsUpdateCountsAndOpenTheirPages()
	{
		var list = Open<UI_OtherItemList>("UI/Prefabs/UI_OtherItemList");
		list.Open(new List<ItemModel.Param> { Item(300110, 1), Item(300210, 2) });
		Assert.True(EngineLoop.RunUntil(() => Shown(list).Length > 0, 5f));

		// RefreshItems only updates entries already shown: 300210 becomes 20, 300110 keeps 1, and
		// 300310 is not added.
		list.RefreshItems(new List<ItemModel.Param> { Item(300210, 20), Item(300310, 30) });
		Assert.Equal(new[] { "×1", "×20" }, Shown(list).Select(Count));

		Click("Button Items");
		var shop = UIManager.I.SystemGUICamera.GetComponentInChildren<UI_ItemShop>();
		// Calling the shop's purchase callback directly feeds the bought count back, replacing
		// 300110's count with 6.
		shop.m_OnRequestBuyComplete(new List<ItemModel.Param> { Item(300110, 6) });
		Assert.Equal(new[] { "×6", "×20" }, Shown(list).Select(Count));

		Click("Terms1");
		Click("Terms2");
		Click("Terms3");
		Assert.Equal(new[] { "crystal", "syotori", "kessai" }.Select(p => "Log: [Native] show the page " + Server.Url + "notice/agreement/" + p), Logs);
	}

	[Fact]
	public void AFailedImageLoadAsksToRetry()
	{
		// With the server stopped the image load fails and a message dialog appears; restarting
		// before Yes lets the retry succeed.
		Server.Stop();
		var list = Open<UI_OtherItemList>("UI/Prefabs/UI_OtherItemList");
		list.Open(new List<ItemModel.Param> { Item(300110, 1) });
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("Message") != null, 5f));

		Server.Start();
		Click("Button Yes");
		Assert.True(EngineLoop.RunUntil(() => Shown(list).Length == 1, 5f));

		Server.Stop();
		var runes = Open<UI_RuneList>("UI/Prefabs/UI_RuneList");
		runes.Open(new List<ItemModel.Param> { Item(100110, 1) });
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("Message") != null, 5f));
		// Declining the retry in the rune list sends the game to the Fatal scene; the server is
		// restarted so later tests can load.
		Click("Button No");
		Assert.Equal(OutGameManager.Scene.Fatal, OutGameManager.I.CurrentScene);
		Server.Start();
	}

	[Fact]
	public void RunesFillSevenRowsEachRuneInItsSlotWithPushAndRefresh()
	{
		var list = Open<UI_RuneList>("UI/Prefabs/UI_RuneList");
		list.OnPushItem = m_Pushed.Add;
		list.Open(new List<ItemModel.Param> { Item(100130, 1), Item(100110, 5), Item(100220, 2), Item(200040, 6), Item(300110, 9) });
		UI_RuneListRow[] rows = null;
		// rows is assigned inside the wait, so the array found when rows first appear is kept.
		Assert.True(EngineLoop.RunUntil(() => (rows = list.GetComponentsInChildren<UI_RuneListRow>()).Length > 0, 5f));

		// All seven colour rows exist even when a colour has no runes, as row 2 shows.
		Assert.Equal(7, rows.Length);
		Assert.Equal(new Vector3(0, -130, 0), rows[2].transform.localPosition);
		Assert.Equal(new[] { "赤のルーン", "橙のルーン", "黄のルーン", "緑のルーン", "青のルーン", "紫のルーン", "虹のルーン" }, rows.Select(r => r.GetComponentInChildren<UILabel>().text));
		// Each rune sits at the x of its slot index in its colour's range: −150, 0 or 150. Runes
		// are listed in input order, not slot order, so 100130 (index 2, at 150) comes before
		// 100110 (index 0, at −150). 300110 is not a rune and is not shown.
		Assert.Equal(new[] { 150f, -150f }, Shown(rows[0]).Select(i => i.transform.localPosition.x));
		Assert.Equal(new[] { 100130, 100110 }, Shown(rows[0]).Select(i => i.GetItem().iId));
		Assert.Equal(0f, Shown(rows[1]).Single().transform.localPosition.x);
		Assert.Equal(150f, Shown(rows[6]).Single().transform.localPosition.x);
		Assert.Empty(Shown(rows[2]));

		// The third item button belongs to 100220, the single rune in row 1.
		Click("Button Item", 3);
		Assert.Equal(100220, m_Pushed.Single().iId);
		list.RefreshItems(new List<ItemModel.Param> { Item(100130, 4) });
		// Refreshing 100130 to 4 leaves 100110 at its earlier 5.
		Assert.Equal(new[] { "×4", "×5" }, Shown(rows[0]).Select(Count));
	}

	[Fact]
	public void RuneRangesEndAtTheirThirdSlot()
	{
		// Each colour covers three ids ten apart: RED runs from 100110 to 100130 and RAINBOW from
		// 200020 to 200040. Ids outside the colour, or the NUM type, give −1.
		Assert.Equal(0, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.RED, 100110));
		Assert.Equal(2, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.RED, 100130));
		Assert.Equal(-1, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.RED, 100140));
		Assert.Equal(-1, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.ORENGE, 100130));
		Assert.Equal(0, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.RAINBOW, 200020));
		Assert.Equal(-1, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.RAINBOW, 200010));
		Assert.Equal(-1, UI_RuneList.GetRuneIndex(UI_RuneList.RuneType.NUM, 100110));
		Assert.True(UI_RuneList.IsRune(100630));
		Assert.True(UI_RuneList.IsRune(200040));
		Assert.False(UI_RuneList.IsRune(100100));
		Assert.False(UI_RuneList.IsRune(200050));
		Assert.Equal(string.Empty, UI_RuneList.GetRuneTypeName(UI_RuneList.RuneType.NUM));
	}

	[Fact]
	public void AnItemRowShowsNameAndCountThenItsImageAndReportsAClick()
	{
		var row = Open<UI_ItemListItem>("UI/Prefabs/UI_ItemListItem");
		UI_ItemListItem clicked = null;
		row.m_OnClick = r => clicked = r;
		row.Setup(Item(300110, 12));

		Assert.Equal(new[] { "item 300110", "×12" }, row.GetComponentsInChildren<UILabel>().Select(l => l.text));
		// The name and count are set synchronously, but the texture object exists only once the
		// image has loaded.
		Assert.Null(row.GetComponentInChildren<UITexture>());
		Assert.True(EngineLoop.RunUntil(() => row.GetComponentInChildren<UITexture>() != null, 5f));
		Assert.Equal("Item/item_300110.png", row.GetComponentInChildren<UITexture>().mainTexture.name);

		Click("Button Item");
		Assert.Same(row, clicked);
	}

	[Fact]
	public void TheGalleryListsRoomsZeroToMaxInOneLineMarksTheCurrentAndReportsAClick()
	{
		// roomMaxNo sets the room count: 3 gives rooms 0 to 3 in one line, 200 apart, with the
		// Current marker on the room passed to Open.
		GlobalDataManager.I.m_Player.town.roomMaxNo = 3;
		var gallery = Open<UI_GalleryRoomList>("UI/Prefabs/UI_GalleryRoomList");
		int chosen = -1;
		gallery.Open(n => chosen = n, 2);

		UI_GalleryRoomListItem[] rooms = gallery.GetComponentsInChildren<UI_GalleryRoomListItem>();
		Assert.Equal(new[] { "0", "1", "2", "3" }, rooms.Select(r => r.GetComponentInChildren<UILabel>().text));
		Assert.Equal(new[] { 0f, 200f, 400f, 600f }, rooms.Select(r => r.transform.localPosition.x));
		Assert.All(rooms, r => Assert.Equal(0f, r.transform.localPosition.y));
		Assert.Equal(new[] { false, false, true, false }, rooms.Select(r => r.transform.Find("Current").gameObject.activeSelf));

		// The fourth room button reports room 3.
		Click("UI_GalleryRoomListItem(Clone)", 4);
		Assert.Equal(3, chosen);
		Click("Button Close");
		Assert.False(gallery.gameObject.activeSelf);

		// Reopening rebuilds the same four rooms rather than appending to the earlier ones.
		gallery.Open(n => chosen = n, 0);
		rooms = gallery.GetComponentsInChildren<UI_GalleryRoomListItem>();
		Assert.Equal(new[] { 0f, 200f, 400f, 600f }, rooms.Select(r => r.transform.localPosition.x));
	}
}
