/*
 * Checks the world map area button. It covers how the area status and clear percentages choose the
 * button state, badge sprite, crowns and clear labels, and which callback each part reports to. It
 * also checks that the bouncing new badge stops once assets are cleaned up. Areas are opened
 * through OpenImmediate and given one frame to apply.
 */
using UnityEngine;
using Xunit;

public class WorldAreaTests : EngineTest
{
	private UI_WorldArea m_Clicked;
	private UI_WorldArea m_Reward;

	private UI_WorldArea Open(AreaModel.Param.Status status, int normalPercent = 0, int hardPercent = 0)
	{
		var obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WorldArea")) as GameObject;
		var area = obj.GetComponent<UI_WorldArea>();
		var param = new AreaModel.Param { areaId = 1, AreaStatus = status, normalPercent = normalPercent, hardPercent = hardPercent };
		area.OpenImmediate(param, new Texture2D(1, 1), new Texture2D(1, 1), a => m_Clicked = a, a => m_Reward = a);
		EngineLoop.Frame();
		return area;
	}

	private static T Part<T>(UI_WorldArea area, string name) where T : Component
	{
		// Inactive children are searched too, because a locked area hides several of its parts.
		return System.Array.Find(area.GetComponentsInChildren<T>(true), c => c.name == name);
	}

	[Fact]
	public void TheStatusSetsTheButtonTheNameTheBadgeAndTheClearStatus()
	{
		UI_WorldArea locked = Open(AreaModel.Param.Status.Lock);
		Assert.False(Part<UIButton>(locked, "Area").isEnabled);
		Assert.False(Part<UITexture>(locked, "m_TextureName").gameObject.activeSelf);
		Assert.False(Part<UISprite>(locked, "m_SpriteNew").gameObject.activeSelf);
		Assert.False(Part<Transform>(locked, "ClearStatus").gameObject.activeSelf);

		// Both percentages at 100 give the complete badge and the hard crown. 100 and 60 give the
		// cleared badge, only the normal crown, and "60%".
		UI_WorldArea complete = Open(AreaModel.Param.Status.Cleared, 100, 100);
		Assert.True(Part<UIButton>(complete, "Area").isEnabled);
		Assert.Equal("txt_complete", Part<UISprite>(complete, "m_SpriteNew").spriteName);
		Assert.True(Part<UISprite>(complete, "m_spriteHardCrownShine").gameObject.activeSelf);
		Assert.Equal("100%", Part<UILabel>(complete, "m_labelHardClear").text);

		UI_WorldArea cleared = Open(AreaModel.Param.Status.Cleared, 100, 60);
		Assert.Equal("txt_cleared", Part<UISprite>(cleared, "m_SpriteNew").spriteName);
		Assert.True(Part<UISprite>(cleared, "m_spriteNormalCrownShine").gameObject.activeSelf);
		Assert.False(Part<UISprite>(cleared, "m_spriteHardCrownShine").gameObject.activeSelf);
		Assert.Equal("60%", Part<UILabel>(cleared, "m_labelHardClear").text);

		// The clear status part reports to the reward callback and the area part to the click
		// callback; each reaches only its own.
		cleared.OnButton(Part<Transform>(cleared, "ClearStatus").gameObject);
		Assert.Same(cleared, m_Reward);
		Assert.Null(m_Clicked);
		cleared.OnButton(Part<Transform>(cleared, "Area").gameObject);
		Assert.Same(cleared, m_Clicked);
	}

	private static float[] SquashTimes(Transform badge, float seconds)
	{
		var times = new System.Collections.Generic.List<float>();
		float start = Time.time;
		while (Time.time - start < seconds) {
			EngineLoop.Frame();
			// Sampled every frame against the squashed scale, with times rounded to a tenth of a
			// second so small frame differences do not change the result.
			if (badge.localScale == new Vector3(1.25f, 0.5f, 1f)) {
				times.Add((float)System.Math.Round(Time.time - start, 1));
			}
		}
		return times.ToArray();
	}

	[Fact]
	public void TheNewBadgeBouncesInALoopUntilCleanUpAssetsStopsIt()
	{
		UI_WorldArea area = Open(AreaModel.Param.Status.New);
		Transform badge = Part<UISprite>(area, "m_SpriteNew").transform;
		Assert.Equal("txt_new", badge.GetComponent<UISprite>().spriteName);
		Assert.False(Part<Transform>(area, "ClearStatus").gameObject.activeSelf);

		// Squashed after a second, back to one 0.75 s later, squashed again 1.75 s after that.
		Assert.Equal(new[] { 1.0f, 3.5f }, SquashTimes(badge, 4f));

		// After CleanUpAssets no squash is seen, the tween component is removed and m_Area is
		// cleared.
		area.CleanUpAssets();
		Assert.Empty(SquashTimes(badge, 3f));
		Assert.Null(badge.GetComponent<iTween>());
		Assert.Null(area.m_Area);
	}
}
