using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene with the game's managers, made by the bootstrap as the
/// first scene would, and sees what was logged.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly List<string> Logs = new List<string>();

	/// <summary>The server stand-in on the example's sample data.</summary>
	protected static readonly StubServer Server = new StubServer(SampleData("server"));

	/// <summary>With start, the bootstrap opens the world map against the server.</summary>
	protected EngineTest(bool server = false, bool start = false, string saveData = null)
	{
		string serverUrl = null;
		if (server) {
			Server.Start();
			serverUrl = Server.Url;
		}
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		if (saveData != null) {
			PlayerPrefs.SetString("CommonSaveData", saveData);
		}
		Application.logMessageReceived += OnLog;
		var boot = new GameObject("Bootstrap");
		boot.SetActive(false);
		Bootstrap bootstrap = boot.AddComponent<Bootstrap>();
		bootstrap.m_ServerUrl = serverUrl;
		bootstrap.enabled = start;
		boot.SetActive(true);
		EngineLoop.Frame();
	}

	/// <summary>The sample data the example's server stand-in answers from.</summary>
	protected static string SampleData(string name)
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(System.IO.Path.Combine(dir, "example", "data"))) {
			dir = System.IO.Path.GetDirectoryName(dir);
		}
		return System.IO.Path.Combine(dir, "example", "data", name);
	}

	protected static T Find<T>(string name, int nth = 1) where T : Component
	{
		GameObject obj = EngineLoop.Find(name, nth);
		return obj == null ? null : obj.GetComponent<T>();
	}

	protected static void Click(string name, int nth = 1)
	{
		Assert.Null(EngineLoop.Click(name, nth));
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
