/*
 * Exercises the quest result screens: the per-character result row that counts up experience,
 * level and stats, the SpBox reward reveal, and the stamp reward. Tests advance engine time in
 * fixed steps and read labels, sliders, sprites and captured log lines at chosen moments. The
 * animation timings in those components are therefore part of what is checked. Completion and
 * close callbacks only increment counters, which lets each test prove they run exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultCharaTests : EngineTest
{
	/// <summary>
	/// Incremented by the completion callback each Open passes; tests check that it stays 0 until
	/// the count-up ends and never passes 1.
	/// </summary>
	private int m_Completed;

	private static UnitModel.Param Unit()
	{
		return new UnitModel.Param { FullName = "Aldo", Card = new CardModel.Param { motionType = 2 }, Weapon = new WeaponModel.Param { type = WeaponModel.WeaponType.Bow } };
	}

	private static QuestCompleteModel.CardStatus Status(int level, int exp, int hp)
	{
		// Only level, exp and hp vary between calls; the other stats are equal before and after,
		// so their add labels stay empty.
		return new QuestCompleteModel.CardStatus { level = level, exp = exp, hp = hp, sp = 40, atk = 55, def = 38, hit = 20, agi = 18 };
	}

	private static QuestCompleteModel.UserCard Card(QuestCompleteModel.CardStatus before, QuestCompleteModel.CardStatus after)
	{
		// The exp table spans levels 4 to 6. The slider shows (exp − expPrev) / (expNext −
		// expPrev) for the current level, so 350 at level 4 gives (350 − 300) / 100 = 0.5.
		return new QuestCompleteModel.UserCard {
			before = before,
			after = after,
			expInfos = new List<QuestCompleteModel.ExpInfo> {
				new QuestCompleteModel.ExpInfo { level = 4, expPrev = 300, expNext = 400 },
				new QuestCompleteModel.ExpInfo { level = 5, expPrev = 400, expNext = 550 },
				new QuestCompleteModel.ExpInfo { level = 6, expPrev = 550, expNext = 750 },
			},
		};
	}

	private UI_ResultCharaListItem Open(QuestCompleteModel.UserCard card)
	{
		var row = (Object.Instantiate(Resources.Load("UI/Prefabs/UI_ResultCharaListItem")) as GameObject).GetComponent<UI_ResultCharaListItem>();
		row.Open(Unit(), card, () => m_Completed++);
		return row;
	}

	private static string Label(string name)
	{
		return Find<UILabel>(name).text;
	}

	[Fact]
	public void ShowsTheBeforeStatsPosesTheModelCountsUpThroughTwoLevelsThenTheDetailOpens()
	{
		UI_ResultCharaListItem row = Open(Card(Status(4, 350, 420), Status(6, 700, 470)));

		// Before the count-up every label shows the before values and every add label is empty.
		Assert.Equal(new[] { "Aldo", "4", "", "350", "", "420", "" }, new[] { "m_LabelName", "m_LabelLevel", "m_LabelLevelAdd", "m_LabelExp", "m_LabelExpAdd", "m_LabelHP", "m_LabelHPAdd" }.Select(Label));
		Assert.Equal(0.5f, Find<UISlider>("m_SliderExp").value);
		Assert.Null(Find<UILabel>("m_LabelLevelUp"));
		// After a tenth of a second the unit model is built under m_ModelParent. It is turned 180
		// degrees, set on the WCAT_UI layer and plays the idle clip for motion type 2 with a bow.
		EngineLoop.Run(0.1f);
		Player player = row.GetComponentInChildren<Player>();
		Assert.Equal("m_ModelParent", player.transform.parent.name);
		Assert.Equal(180f, player.transform.localRotation.eulerAngles.y, 1);
		Assert.Equal(LayerMask.NameToLayer("WCAT_UI"), player.gameObject.layer);
		Assert.Equal("m2_Bow_inn_idle00", player.currentAnimationName);

		// Pressing detail during the count-up opens nothing.
		row.OnButton(new GameObject("Button Detail"));
		Assert.Null(row.GetComponentInChildren<UI_UnitDetail>());

		// By 0.65 seconds the first level-up has happened: level 5, add label "(↑1)", the win clip
		// and the level-up jingle. The callback has not run yet.
		EngineLoop.Run(0.55f);
		Assert.Equal("5", Label("m_LabelLevel"));
		Assert.Equal("(↑1)", Label("m_LabelLevelAdd"));
		Assert.Equal("Bow_win", player.currentAnimationName);
		Assert.Contains("Log: [Sound] JINGLE Levelup", Logs);
		Assert.Equal(0, m_Completed);

		// When the count-up ends, the callback fires once and the after values show: level 6 with
		// ↑2, exp 700 with ↑350 and hp 470 with ↑50. Def 38 is unchanged and has no add label. The
		// slider is (700 − 550) / (750 − 550) = 0.75, and the jingle played once per level gained.
		EngineLoop.Run(2f);
		Assert.Equal(1, m_Completed);
		Assert.Equal(new[] { "6", "(↑2)", "700", "(↑350)", "470", "(↑50)", "38", "" }, new[] { "m_LabelLevel", "m_LabelLevelAdd", "m_LabelExp", "m_LabelExpAdd", "m_LabelHP", "m_LabelHPAdd", "m_LabelDef", "m_LabelDefAdd" }.Select(Label));
		Assert.Equal(0.75f, Find<UISlider>("m_SliderExp").value);
		Assert.Equal(2, Logs.Count(l => l == "Log: [Sound] JINGLE Levelup"));

		// Once complete, the detail button opens the unit detail inside the row, and its OK button
		// removes it again.
		row.OnButton(new GameObject("Button Detail"));
		UI_UnitDetail detail = row.GetComponentInChildren<UI_UnitDetail>();
		Assert.Equal("Aldo", detail.GetComponentInChildren<UILabel>().text);
		Click("Button OK");
		Assert.Null(row.GetComponentInChildren<UI_UnitDetail>());
	}

	[Fact]
	public void SkipCompletesAtOnce()
	{
		UI_ResultCharaListItem row = Open(Card(Status(4, 350, 420), Status(6, 700, 470)));
		EngineLoop.Run(0.6f);

		// Skip jumps straight to the after values and runs the callback. The later run shows the
		// count-up neither resumes nor calls back a second time.
		row.Skip();

		Assert.Equal(1, m_Completed);
		Assert.Equal("6", Label("m_LabelLevel"));
		Assert.Equal("470", Label("m_LabelHP"));
		EngineLoop.Run(3f);
		Assert.Equal(1, m_Completed);
		Assert.Equal("6", Label("m_LabelLevel"));
	}

	[Fact]
	public void WithoutALevelUpTheStatsKeepTheirBeforeValues()
	{
		// Exp rises within level 5 and hp differs in the after status, but with no level-up the hp
		// label keeps the before value of 420. The slider is (500 − 400) / (550 − 400) ≈ 0.667.
		Open(Card(Status(5, 450, 420), Status(5, 500, 999)));
		EngineLoop.Run(2.6f);

		Assert.Equal(1, m_Completed);
		Assert.Equal(new[] { "5", "", "500", "(↑50)", "420", "" }, new[] { "m_LabelLevel", "m_LabelLevelAdd", "m_LabelExp", "m_LabelExpAdd", "m_LabelHP", "m_LabelHPAdd" }.Select(Label));
		Assert.Equal((500f - 400f) / (550f - 400f), Find<UISlider>("m_SliderExp").value, 3);
	}
}

public class SpBoxTests : EngineTest
{
	private int m_Closed;

	public SpBoxTests() : base(true) { }

	private static QuestCompleteModel.RewardInfo Items(int count)
	{
		// Builds count plain items with ids from 300110 and counts from 1 upward; more than ten
		// forces a second page.
		var rewards = new QuestCompleteModel.RewardInfo();
		for (int i = 0; i < count; i++) {
			rewards.getItems.Add(new ItemModel.Param { iId = 300110 + i, num = i + 1 });
		}
		return rewards;
	}

	private UI_ResultGetSpBox Open(QuestCompleteModel.RewardInfo rewards, QuestCompleteModel.OtherRewardInfo other = null)
	{
		var spbox = (Object.Instantiate(Resources.Load("UI/Prefabs/UI_ResultGetSpBox")) as GameObject).GetComponent<UI_ResultGetSpBox>();
		// Box number 42 is used in every test; the last test checks the path it turns into.
		Object box = Resources.Load(UI_ResultGetSpBox.GetSpBoxPath(42));
		bool added = false;
		// AddListItemData is a coroutine, run through Added so the test can wait until it finishes
		// before opening.
		spbox.StartCoroutine(Added(spbox.AddListItemData(box, rewards), () => added = true));
		Assert.True(EngineLoop.RunUntil(() => added, 5f));
		if (other != null) {
			spbox.AddListTextureData(box, new Texture2D(2, 2), other);
		}
		spbox.Open(() => m_Closed++);
		return spbox;
	}

	private static System.Collections.IEnumerator Added(System.Collections.IEnumerator routine, System.Action then)
	{
		// Yielding the inner enumerator makes Unity run it to completion before the callback.
		yield return routine;
		then();
	}

	private static string[] Buttons()
	{
		// Lists only the active buttons, in hierarchy order, so hidden buttons are ignored.
		return Find<Transform>("m_ButtonGrid").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
	}

	private static Transform[] Boxes(UI_ResultGetSpBox spbox)
	{
		return spbox.transform.Find("m_TreasureRoot").Cast<Transform>().ToArray();
	}

	[Fact]
	public void EveryKindOfRewardBecomesAnIconInPagesOfTenWithNextThenOK()
	{
		var rewards = new QuestCompleteModel.RewardInfo {
			getCards = { new CardModel.Param { cardId = 1002 } },
			getWeapons = { new WeaponModel.Param { weaponId = 100301 } },
			getItems = { new ItemModel.Param { iId = 300110, num = 3 } },
			getAccessories = { new AccessoryModel.Param { accessoryId = 501 } },
			getAdvancedJobItems = { new AdvancedJobItemModel.Item { itemId = 9001 } },
			getFragments = { new ExBoardModel.Param { fragmentId = 77 } },
			getEmblems = { new EmblemModel.Info { emblemId = 12 } },
			getOrnaments = { new BuildingModel.Param { bId = 3 } },
			getMoney = 500,
			getCrystal = 20,
			getAether = 30,
			getTicket = { new QuestCompleteModel.TicketRewardInfo { getNum = 2 } },
		};
		// Twelve kinds of reward make twelve icons: the first page holds ten with Next and Skip,
		// the second holds the last two with OK only.
		UI_ResultGetSpBox spbox = Open(rewards);
		EngineLoop.Run(3.5f);

		Assert.Equal(new[] { "Button Next", "Button Skip" }, Buttons());
		Assert.Equal("チェンジスフィアを入手しました。", Find<UILabel>("m_ItemMessage").text);
		Assert.Equal(10, Boxes(spbox).Length);
		// The sixth box on: rows of three, right, centre, left, each row further back.
		Assert.Equal(new[] { new Vector3(-400, -400, 900), new Vector3(400, -400, 900), new Vector3(0, -400, 1350), new Vector3(-400, -400, 1350), new Vector3(400, -400, 1350) },
			Boxes(spbox).Skip(5).Select(b => b.localPosition));
		// Ornament id 3 becomes a zero-padded building icon name, and money and crystal use fixed
		// icons with no id.
		Assert.Equal(new[] { "icon_card_1002", "icon_weapon_100301", "icon_item_300110", "icon_accessory_501", "icon_advancedjobitem_9001", "icon_fragment_77", "icon_emblem_12", "icon_building_bld_003_01a", "icon_gold", "icon_crystal" },
			spbox.transform.Find("m_IconRoot").GetComponentsInChildren<UISprite>().Select(s => s.spriteName));

		Click("Button Next");
		EngineLoop.Run(3.5f);
		Assert.Equal(new[] { "Button OK" }, Buttons());
		Assert.Equal(new[] { "icon_aether", "icon_ticket" }, spbox.transform.Find("m_IconRoot").GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
		// The aether and ticket icons carry their amounts as "×" counts.
		Assert.Equal(new[] { "×30", "×2" }, spbox.transform.Find("m_IconRoot").GetComponentsInChildren<UILabel>().Select(l => l.text));

		Click("Button OK");
		Assert.Equal(1, m_Closed);
		// After OK the close callback runs once and the SpBox object is destroyed.
		Assert.False(spbox);
	}

	[Fact]
	public void ALoneBoxSitsAtTheOrigin()
	{
		UI_ResultGetSpBox one = Open(Items(1));
		EngineLoop.Run(2f);
		// A single box sits at x 0 and depth 0, while the box root itself is placed at (0, 150,
		// 1200).
		Assert.Equal(new Vector3(0, -400, 0), Boxes(one).Single().localPosition);
		Assert.Equal(new Vector3(0, 150, 1200), one.transform.Find("m_TreasureRoot").localPosition);
	}

	[Fact]
	public void SkipConfirmsWithADialogThenCloses()
	{
		UI_ResultGetSpBox spbox = Open(Items(11));
		EngineLoop.Run(3.5f);

		// With eleven items, Skip on the first page asks for confirmation, and the close callback
		// runs only after that dialog's OK.
		Click("Button Skip");
		Assert.Equal("The rewards left were sent to the present box.", Find<UILabel>("Message").text);
		Assert.Equal(0, m_Closed);
		Click("Button OK");
		Assert.Equal(1, m_Closed);
		Assert.False(spbox);
	}

	[Fact]
	public void ATextureRewardShowsItsMessageAndOpensItsLinkOnClose()
	{
		var other = new QuestCompleteModel.OtherRewardInfo { jumpMessage = "See the page!", browseJumpUrl = "https://example.com/campaign" };
		Open(new QuestCompleteModel.RewardInfo(), other);
		EngineLoop.Run(2f);

		// A texture reward shows its jump message; OK opens the browse URL and then closes.
		Assert.Equal("See the page!", Find<UILabel>("m_ItemMessage").text);
		Click("Button OK");
		Assert.Contains("Log: [OpenURL] https://example.com/campaign", Logs);
		Assert.Equal(1, m_Closed);
		// The box number is zero-padded to six digits inside the path.
		Assert.Equal("Logo/Prefabs/Quest/ResultTreasure/logo_spbox_000042.prefab", UI_ResultGetSpBox.GetSpBoxPath(42));
	}
}

public class StampTests : EngineTest
{
	public StampTests() : base(true) { }

	[Fact]
	public void ShowsTheStampsImageAndNameAndOKCallsBackClosesAndUnloads()
	{
		var stamp = (Object.Instantiate(Resources.Load("UI/Prefabs/UI_ResultGetStamp")) as GameObject).GetComponent<UI_ResultGetStamp>();
		stamp.Setup(new StampModel.StampReceiveParam { img = "stamp_010", name = "Well done!" });
		Assert.Null(Find<UILabel>("m_StampName"));
		int closed = 0;
		stamp.Open(() => closed++);

		// The name shows as soon as Open runs; the texture appears only after it loads.
		Assert.Equal("Well done!", Find<UILabel>("m_StampName").text);
		Assert.True(EngineLoop.RunUntil(() => Find<UITexture>("m_StampTexture") != null, 5f));
		Assert.Equal("Stamp/stamp_010.png", Find<UITexture>("m_StampTexture").mainTexture.name);
		// The stamp image stays loaded in ResourceManager while shown and is unloaded when OK
		// closes the stamp.
		Assert.True(ResourceManager.I.IsLoaded("Stamp/stamp_010.png"));

		Click("Button OK");
		Assert.Equal(1, closed);
		Assert.False(stamp);
		Assert.False(ResourceManager.I.IsLoaded("Stamp/stamp_010.png"));
	}
}
