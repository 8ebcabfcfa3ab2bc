using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene with the game's managers, and sees what was logged.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly List<string> Logs = new List<string>();

	protected EngineTest()
	{
		EngineLoop.Reset();
		Application.logMessageReceived += OnLog;
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		EngineLoop.Frame();
	}

	private void OnLog(string text, string stackTrace, LogType type)
	{
		Logs.Add(type + ": " + text);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		EngineLoop.Reset();
	}
}
