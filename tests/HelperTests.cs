/*
 * Unit tests for player operation dispatch, movement, log handlers, project paths,
 * point-in-polygon checks and player shield and skill helpers. Most classes build bare game
 * objects and advance one engine frame so components initialize. They then call the component
 * directly and compare its results, events or captured log lines. Log records get a fixed
 * timestamp so formatted output can be compared as exact strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class OperatorTests : EngineTest
{
	private class UnhandledOperation : Operation { }

	/// <summary>
	/// Filled by the handlers in CreateOperator; each entry records the event name and how many
	/// operations the batch carried.
	/// </summary>
	private readonly List<string> m_Events = new List<string>();

	private PlayerOperator CreateOperator()
	{
		var obj = new GameObject("Player");
		obj.AddComponent<Player>();
		var opr = obj.AddComponent<PlayerOperator>();
		// The frame runs component initialization before the handlers are attached, so no events
		// raised during it are recorded.
		EngineLoop.Frame();
		opr.OperationsExecuting += (s, e) => m_Events.Add("Executing " + e.Operations.Length);
		opr.OperationsExecuted += (s, e) => m_Events.Add("Executed " + e.Operations.Length);
		opr.OperationsIgnored += (s, e) => m_Events.Add("Ignored " + e.Operations.Length);
		return opr;
	}

	[Fact]
	public void ExecutingAndExecutedFireAroundTheBatchAndAnUnhandledOperationWarns()
	{
		PlayerOperator opr = CreateOperator();
		// Checked inside the Executing handler: the move has not started when the event fires, so
		// Executing precedes every operation in the batch.
		opr.OperationsExecuting += (s, e) => Assert.False(opr.Owner.IsMoving);

		opr.ExecuteOperations(new MoveOperation(1, 0, 0, 1), new UnhandledOperation());

		Assert.Equal(new[] { "Executing 2", "Executed 2" }, m_Events);
		Assert.True(opr.Owner.IsMoving);
		// The warning names the nested type with the runtime "+" separator, and the batch still
		// reports both operations as executed.
		Assert.Contains("Warning: Operation `OperatorTests+UnhandledOperation' not handled by the operator.", Logs);
	}

	[Fact]
	public void IgnoringFiresOnlyIgnoredAndExecutesNothing()
	{
		PlayerOperator opr = CreateOperator();
		opr.IgnoreOperations = true;

		opr.ExecuteOperations(new MoveOperation(1, 0, 0, 1), new UnhandledOperation());

		// With IgnoreOperations set, only Ignored fires, no move starts and nothing is logged, not
		// even the unhandled-operation warning.
		Assert.Equal(new[] { "Ignored 2" }, m_Events);
		Assert.False(opr.Owner.IsMoving);
		Assert.Empty(Logs);
	}
}

public class MoveTests : EngineTest
{
	[Fact]
	public void FramesCarryThePlayerToPositionPlusDirectionTimesSpeed()
	{
		var obj = new GameObject("Player");
		obj.transform.position = new Vector3(1, 0, 1);
		Player player = obj.AddComponent<Player>();
		var opr = obj.AddComponent<PlayerOperator>();
		EngineLoop.Frame();

		// The target is position plus direction times speed: (1,0,1) + (0,0,2) × 1.5 = (1,0,4).
		opr.ExecuteOperations(new MoveOperation(0, 0, 2, 1.5f));

		Assert.Equal(new Vector3(1, 0, 4), player.TargetPosition);
		// After one second the player has covered 1.5 of the 3 units, so z is 2.5; another 1.5
		// seconds reaches the target and movement stops.
		EngineLoop.Run(1f);
		Assert.Equal(new Vector3(1, 0, 2.5f), obj.transform.position);
		EngineLoop.Run(1.5f);
		Assert.Equal(new Vector3(1, 0, 4), obj.transform.position);
		Assert.False(player.IsMoving);

		// From (1,0,4), a direction of (-1,0,0) at speed 2 gives the target (-1,0,4), reached
		// within 1.5 seconds with the body turned to a yaw of 270 degrees.
		opr.ExecuteOperations(new MoveOperation(-1, 0, 0, 2));
		EngineLoop.Run(1.5f);
		Assert.Equal(new Vector3(-1, 0, 4), obj.transform.position);
		Assert.Equal(270f, obj.transform.rotation.eulerAngles.y, 1);

		// A move that arrives at once still turns all the way.
		opr.ExecuteOperations(new MoveOperation(0, 0, 1, 0));
		EngineLoop.Run(0.5f);
		Assert.Equal(0f, obj.transform.rotation.eulerAngles.y, 1);
	}
}

public class LogHandlerTests : EngineTest
{
	private static LogRecord Record(LogLevel level, string message)
	{
		// The fixed time makes the formatted prefix identical on every run.
		return new LogRecord(level, message) { time = new DateTime(2024, 1, 31, 12, 0, 0) };
	}

	[Fact]
	public void StreamHandlerWritesEachFormattedRecordAtOnce()
	{
		var stream = new MemoryStream();
		// A UTF-8 encoding without a byte order mark keeps the stream bytes equal to the expected
		// text.
		var handler = new StreamHandler(stream, new UTF8Encoding(false));

		handler.Handle(Record(LogLevel.Info, "first"));
		// Each Handle call writes at once: the stream holds the first line with no flush or
		// dispose in between.
		Assert.Equal("2024-01-31 12:00:00 [Info] first" + Environment.NewLine, Encoding.UTF8.GetString(stream.ToArray()));
		handler.Handle(Record(LogLevel.Error, "second"));
		Assert.EndsWith("[Error] second" + Environment.NewLine, Encoding.UTF8.GetString(stream.ToArray()));
	}

	[Fact]
	public void FileHandlerWritesToTheFileAndDisposingClosesIt()
	{
		string path = System.IO.Path.GetTempFileName();
		var handler = new FileHandler(path, FileMode.Create, new UTF8Encoding(false));
		handler.Handle(Record(LogLevel.Warn, "to the file"));
		// The file is read only after Dispose, which must release and flush it for the text to be
		// complete.
		handler.Dispose();

		Assert.Equal("2024-01-31 12:00:00 [Warn] to the file" + Environment.NewLine, File.ReadAllText(path));
		File.Delete(path);
	}

	[Fact]
	public void UnityConsoleHandlerPicksTheConsoleCallByLevel()
	{
		var handler = new UnityConsoleHandler();
		// Looping over every LogLevel value means a new level would add an entry and break the
		// exact list below. Debug and Info go to the plain log, Warn to a warning and Error to an
		// error.
		foreach (LogLevel level in Enum.GetValues(typeof(LogLevel))) {
			handler.Handle(Record(level, "m"));
		}

		Assert.Equal(new[] {
			"Log: 2024-01-31 12:00:00 [Debug] m",
			"Log: 2024-01-31 12:00:00 [Info] m",
			"Warning: 2024-01-31 12:00:00 [Warn] m",
			"Error: 2024-01-31 12:00:00 [Error] m",
		}, Logs);
	}
}

public class PathTests
{
	[Fact]
	public void ProjectRootIsTheCurrentFolderWithASlash()
	{
		// Compares against the process working directory plus a trailing slash, so the result
		// depends on where the run starts.
		Assert.Equal(Directory.GetCurrentDirectory() + "/", App.Path.ProjectRoot);
		Assert.Equal("Assets/App/ExternalResources/", App.Path.ExternalResources);
	}
}

public class PlaneAreaTests : EngineTest
{
	private static readonly Vector2[] Square = { new Vector2(0, 0), new Vector2(0, 10), new Vector2(10, 10), new Vector2(10, 0) };

	[Fact]
	public void PointsInsideAndOnTheEdgesCountAndOutsideDoNot()
	{
		// Points on an edge or a corner count as inside; points just past an edge do not.
		Assert.True(PlaneArea.CheckInsidePos(Square, new Vector2(5, 5)));
		Assert.True(PlaneArea.CheckInsidePos(Square, new Vector2(0, 5)));
		Assert.True(PlaneArea.CheckInsidePos(Square, new Vector2(10, 10)));
		Assert.False(PlaneArea.CheckInsidePos(Square, new Vector2(-0.1f, 5)));
		Assert.False(PlaneArea.CheckInsidePos(Square, new Vector2(5, 10.1f)));
		// An empty polygon reports every point as inside.
		Assert.True(PlaneArea.CheckInsidePos(new Vector2[0], new Vector2(99, 99)));
	}

	[Fact]
	public void TransformsAreTestedOnTheGroundPlane()
	{
		Transform[] corners = Array.ConvertAll(Square, p => new GameObject().transform);
		for (int i = 0; i < Square.Length; i++) {
			// Corners are lifted to y = 100 while the checked point sits at other heights, so only
			// x and z take part: (5, 9) is inside and (9, 11) is outside.
			corners[i].position = new Vector3(Square[i].x, 100, Square[i].y);
		}
		var check = new GameObject().transform;

		check.position = new Vector3(5, -50, 9);
		Assert.True(PlaneArea.CheckInsidePos(corners, check));
		check.position = new Vector3(9, 5, 11);
		Assert.False(PlaneArea.CheckInsidePos(corners, check));
	}
}

public class PlayerTests : EngineTest
{
	private Player CreatePlayer(Player.ShieldType type, int level)
	{
		Player player = new GameObject("Player").AddComponent<Player>();
		player.m_shieldType = type;
		player.m_shieldLevel = level;
		// Every player starts with a broken shield and three seconds left on the break timer, so
		// each test sees what RemoveShieldDisable clears.
		player.IsShieldBreak = true;
		player.ShieldBreakTime = 3f;
		return player;
	}

	[Fact]
	public void RemoveShieldDisableClearsTheBreakRunsTheCallbackOnceAndDropsTheFirstLancerLevel()
	{
		Player player = CreatePlayer(Player.ShieldType.ADV_LANCER_GUARD, 1);
		int calls = 0;
		player.onRecoveryShieldBreak = () => calls++;

		// Called twice, yet the callback runs once, because it is set to null after the first run.
		player.RemoveShieldDisable();
		player.RemoveShieldDisable();

		Assert.False(player.IsShieldBreak);
		Assert.Equal(0f, player.ShieldBreakTime);
		Assert.Equal(1, calls);
		Assert.Null(player.onRecoveryShieldBreak);
		// An ADV_LANCER_GUARD at level 1 drops to 0; the next test shows that level 2, or any
		// other shield type, keeps its level.
		Assert.Equal(0, player.m_shieldLevel);
	}

	[Fact]
	public void OnlyAFirstLevelLancerGuardDropsToZero()
	{
		Player second = CreatePlayer(Player.ShieldType.ADV_LANCER_GUARD, 2);
		Player other = CreatePlayer(Player.ShieldType.NONE, 1);

		second.RemoveShieldDisable();
		other.RemoveShieldDisable();

		Assert.Equal(2, second.m_shieldLevel);
		Assert.Equal(1, other.m_shieldLevel);
	}

	[Fact]
	public void DestroyShieldDisableEffectDestroysTheEffectThroughTheEffectManager()
	{
		Player player = CreatePlayer(Player.ShieldType.NONE, 0);
		var effect = new GameObject("Effect");
		player.m_DisableGurdEffect = effect.AddComponent<EffectController>();

		player.DestroyShieldDisableEffect();
		// The second call finds the field null and does nothing; the destroyed object compares
		// false through Unity's overloaded bool.
		player.DestroyShieldDisableEffect();

		Assert.False(effect);
		Assert.Null(player.m_DisableGurdEffect);
	}

	[Fact]
	public void GetPassiveSkillReturnsTheFirstOfTheCategoryOrNull()
	{
		Player player = CreatePlayer(Player.ShieldType.NONE, 0);
		var first = new PassiveSkill(Refer.PassiveSkillCategory.ATTACK_UP);
		player.PassiveSkills.Add(new PassiveSkill(Refer.PassiveSkillCategory.HP_UP));
		player.PassiveSkills.Add(first);
		player.PassiveSkills.Add(new PassiveSkill(Refer.PassiveSkillCategory.ATTACK_UP));

		// With two ATTACK_UP skills, the first one added is returned, and a category with no entry
		// gives null.
		Assert.Same(first, player.GetPassiveSkill(Refer.PassiveSkillCategory.ATTACK_UP));
		Assert.Null(player.GetPassiveSkill(Refer.PassiveSkillCategory.DEFENSE_UP));
	}
}
