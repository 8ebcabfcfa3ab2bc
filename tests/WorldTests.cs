/*
 * Xunit tests drive the world map screen through EngineLoop, each starting from a JSON save passed
 * to the shared base. OpenAndSettle waits until the map has built its unknown-area markers before
 * any test asserts anything. The tests then cover the spawn sequence for new areas, the retry
 * dialog on a failed request, the map's buttons, and a reopened map whose spawns were already
 * seen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map opened by the bootstrap against the server stand-in on the sample data.
/// </summary>
public abstract class WorldTestBase : EngineTest
{
	/// <summary>
	/// Every world test passes true for both EngineTest flags, so only the save JSON differs
	/// between subclasses.
	/// </summary>
	protected WorldTestBase(string saveData) : base(true, true, saveData) { }

	/// <summary>
	/// The lookup runs on every access, so it is null before the map exists and finds the new
	/// instance after a scene change.
	/// </summary>
	protected static UI_World World { get { return Object.FindAnyObjectByType<UI_World>(); } }

	protected static UI_WorldArea[] Areas()
	{
		// The true argument includes inactive children, so an area still hidden by its spawn keeps
		// its index here, as Areas()[5] relies on.
		return World.GetComponentsInChildren<UI_WorldArea>(true);
	}

	protected static bool Opened()
	{
		// The map counts as open only once at least one active UI_WorldAreaUnknown exists, and a
		// null World short-circuits to false.
		return World != null && World.GetComponentsInChildren<UI_WorldAreaUnknown>().Length > 0;
	}

	protected void OpenAndSettle()
	{
		// The test fails if the map is not open within 5 seconds; the extra 0.1 seconds lets the
		// first frames after opening run.
		Assert.True(EngineLoop.RunUntil(Opened, 5f));
		EngineLoop.Run(0.1f);
	}
}

public class WorldTests : WorldTestBase
{
	/// <summary>
	/// No spawnAreaIds are marked as read, so areas 2 and 9 still play their spawn sequence.
	/// </summary>
	public WorldTests() : base("{ \"lastAreaId\": 5 }") { }

	[Fact]
	public void OpensTheAreasAtThreeTimesTheirPosAndPlaysTheSpawnSequenceWithTheTalk()
	{
		OpenAndSettle();

		Assert.Equal(new[] { 1, 2, 3, 4, 5, 9 }, Areas().Select(a => a.m_Area.areaId));
		// Per the test name, stored positions are tripled, so (-750, -450) comes from (-250,
		// -150).
		Assert.Equal(new Vector3(-750, -450, 0), Areas()[0].transform.localPosition);
		Assert.Equal(new[] { new Vector3(-900, 450, 0), new Vector3(-600, 540, 0) }, World.GetComponentsInChildren<UI_WorldAreaUnknown>().Select(u => u.transform.localPosition));
		Assert.Equal("World/area_001.png", Areas()[0].GetComponentsInChildren<UITexture>()[0].mainTexture.name);
		Assert.Equal("World/bg_world.png", Find<UITexture>("m_TextureBG").mainTexture.name);
		Assert.Equal(SoundManager.BGM.Area, SoundManager.I.CurrentBGM);
		Assert.False(Find<OutGameMenu>("OutGameMenu").transform.Find("TopMenu").gameObject.activeSelf);
		// The spawn blocks input and hides the new icons until they pop in, one after the other.
		Assert.NotNull(Find<Collider>("FrontalCollider"));
		// EngineLoop.Click returns a text naming why a click did not land, instead of clicking.
		Assert.Equal("Area is covered by FrontalCollider, which takes the tap", EngineLoop.Click("Area"));
		Assert.Null(Find<UIButton>("Button (btn_back)"));
		// Index 1 is area 2, scaled to zero before it pops in, and index 5 is area 9, still
		// inactive.
		Assert.Equal(Vector3.zero, Areas()[1].transform.localScale);
		Assert.False(Areas()[5].gameObject.activeSelf);

		// After 1.95 seconds area 2 has popped in, and the ship and list sit at mirrored points
		// within 2 units, while area 9 is still at zero scale.
		EngineLoop.Run(1.95f);
		Assert.Equal(Vector3.one, Areas()[1].transform.localScale);
		// The camera and the ship reach the first new area as its icon pops in.
		Assert.InRange(Vector3.Distance(new Vector3(-300, -180, 0), Find<Transform>("m_ObjectShip").localPosition), 0f, 2f);
		Assert.InRange(Vector3.Distance(new Vector3(300, 180, 0), Find<Transform>("m_WorldAreaList").localPosition), 0f, 2f);
		Assert.Equal(Vector3.zero, Areas()[5].transform.localScale);

		// By 4.05 seconds in total both spawns are saved and the current area has moved to 9.
		EngineLoop.Run(2.1f);
		Assert.Equal(new Vector3(750, -300, 0), Find<Transform>("m_ObjectShip").localPosition);
		Assert.True(GlobalDataManager.I.m_CommonSaveData.read.IsAreaSpawn(2));
		Assert.True(GlobalDataManager.I.m_CommonSaveData.read.IsAreaSpawn(9));
		Assert.Equal(9, GlobalDataManager.I.m_CurrentArea.areaId);
		Assert.Equal("A new area has appeared!", Find<UILabel>("m_LabelBody").text);
		Assert.Equal("Area is covered by FrontalCollider, which takes the tap", EngineLoop.Click("Area"));
		// The first talk tap advances the text; the second closes it and restores the back button,
		// the bottom menu and input.
		Click("Button Talk");
		Assert.Equal("From here on, HARD mode quests are open too.", Find<UILabel>("m_LabelBody").text);
		Assert.Null(Find<UIButton>("Button (btn_back)"));
		Click("Button Talk");
		Assert.Null(Find<UILabel>("m_LabelBody"));
		Assert.NotNull(Find<UIButton>("Button (btn_back)"));
		Assert.Null(Find<Collider>("FrontalCollider"));
		Assert.NotNull(Find<Transform>("BottomMenu"));
		Click("Area");
		EngineLoop.Run(0.5f);
		Assert.Equal(OutGameManager.Scene.Area, OutGameManager.I.CurrentScene);
	}

	[Fact]
	public void ARequestErrorAsksToRetryYesRetriesAndNoGoesToFatal()
	{
		OpenAndSettle();
		// With the server stopped, reloading the world scene fails and brings up the retry
		// question.
		Server.Stop();
		OutGameManager.I.ChangeScene(OutGameManager.Scene.World, false);
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("Message") != null, 5f));
		Assert.Equal("Could not reach the server (Connection). Try again?", Find<UILabel>("Message").text);

		// The server is restarted before Yes, so the retry can succeed and the map opens again.
		Server.Start();
		Click("Button Yes");
		Assert.True(EngineLoop.RunUntil(Opened, 5f));

		Server.Stop();
		OutGameManager.I.ChangeScene(OutGameManager.Scene.World, false);
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("Message") != null, 5f));
		Click("Button No");
		Assert.Equal(OutGameManager.Scene.Fatal, OutGameManager.I.CurrentScene);
		Server.Start();
	}

	[Fact]
	public void TheMapsButtonsOpenTheAreaTheRewardTheDialogsAndTheTitle()
	{
		OpenAndSettle();
		// 4.5 seconds lets the spawn sequence finish, and the two talk taps dismiss its dialog.
		EngineLoop.Run(4.5f);
		Click("Button Talk");
		Click("Button Talk");

		Click("Area Unknown");
		Assert.Equal("This area cannot be entered yet.", Find<UILabel>("Message").text);
		Assert.NotNull(Find<Transform>("Button OK"));
		Click("Button OK");
		// The unknown area at index 2 asks a question whose Yes logs the native store-page
		// request.
		Click("Area Unknown", 2);
		Click("Button Yes");
		Assert.Contains("Log: [Native] open the store page of this app", Logs);
		Assert.Equal("Area does not take clicks", EngineLoop.Click("Area", 4));

		Click("ClearStatus");
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("m_normalNameLabel") != null, 5f));
		Assert.Equal("Bronze Sword", Find<UILabel>("m_normalNameLabel").text);
		Click("Button Close");

		// Going back and confirming leads to Title and leaves titleSkipVersionName empty.
		Click("Button (btn_back)");
		Click("Button Yes");
		EngineLoop.Run(0.5f);
		Assert.Equal(OutGameManager.Scene.Title, OutGameManager.I.CurrentScene);
		Assert.Equal(string.Empty, GlobalDataManager.I.m_CommonSaveData.read.titleSkipVersionName);

		OutGameManager.I.ChangeScene(OutGameManager.Scene.World, false);
		OpenAndSettle();
		Click("Area", 3);
		EngineLoop.Run(0.5f);
		Assert.Equal(OutGameManager.Scene.Area, OutGameManager.I.CurrentScene);
		Assert.Equal(3, GlobalDataManager.I.m_CurrentArea.areaId);
	}
}

public class WorldReopenedTests : WorldTestBase
{
	/// <summary>
	/// Areas 2 and 9 are already recorded as spawned, so opening plays no sequence and leaves input
	/// open.
	/// </summary>
	public WorldReopenedTests() : base("{ \"lastAreaId\": 5, \"read\": { \"spawnAreaIds\": [2, 9] } }") { }

	[Fact]
	public void SpawnedAreasDoNotPlayAgainTheViewIsClampedOnTheLastAreaAndTheShipBobs()
	{
		OpenAndSettle();

		Assert.All(Areas(), a => Assert.True(a.gameObject.activeSelf));
		Assert.Null(Find<Collider>("FrontalCollider"));
		// The list position and the panel clipOffset are exact opposites, so both must change
		// together.
		Assert.Equal(new Vector3(-674, -484, 0), Find<Transform>("m_WorldAreaList").localPosition);
		Assert.Equal(new Vector2(674, 484), Find<UIPanel>("m_WorldAreaList").clipOffset);
		Assert.Equal(new Vector3(900, 600, 0), Find<Transform>("m_ObjectShip").localPosition);
		var heights = new System.Collections.Generic.List<float>();
		// Sampling the Ship child for 90 frames shows it bobbing between about 0 and 10 units in
		// height.
		for (int i = 0; i < 90; i++) {
			EngineLoop.Frame();
			heights.Add(Find<Transform>("Ship").localPosition.y);
		}
		Assert.InRange(heights.Max(), 9.5f, 10f);
		Assert.InRange(heights.Min(), 0f, 0.5f);
	}

	[Fact]
	public void TheRewardPanelShowsWhatIsLeftOrCompleteAndANonWeaponRewardCloses()
	{
		OpenAndSettle();

		Click("ClearStatus", 2);
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("m_normalLabel") != null, 5f));
		Assert.Equal("65% left to clear", Find<UILabel>("m_normalLabel").text);
		Assert.Equal("100% left to clear on HARD", Find<UILabel>("m_hardLabel").text);
		Assert.Equal("Weapon/weapon_100401.png", Find<UITexture>("m_hardTexture").mainTexture.name);
		Assert.Null(Find<UISprite>("m_normalCompleteSprite"));
		// The reward panel does not raise FrontalCollider while it is open.
		Assert.False(UIManager.I.CommonUI.FrontalCollider);
		Click("Button Close");

		Click("ClearStatus");
		Assert.True(EngineLoop.RunUntil(() => Find<UILabel>("m_normalLabel") != null, 5f));
		Assert.Equal("All NORMAL quests cleared!", Find<UILabel>("m_normalLabel").text);
		Assert.NotNull(Find<UISprite>("m_hardCompleteSprite"));
		Click("Button Close");

		// Per the test name, the reward at index 3 is not a weapon, and the panel is gone within
		// 0.5 seconds.
		Click("ClearStatus", 3);
		EngineLoop.Run(0.5f);
		Assert.Null(Find<UI_WorldReward>("m_AreaReward"));
		Assert.False(UIManager.I.CommonUI.FrontalCollider);
	}
}
