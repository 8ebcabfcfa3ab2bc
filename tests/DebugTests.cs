/*
 * Drives two UI components through the engine loop and checks what they show, log and report back.
 * The menu test opens the building warning dialog three times on one instance, so each open must
 * reset the scale animation and replace the stored callback. The socket tests share one server
 * address for the whole run. They move a panel through its connect, close and clear states by
 * pressing its buttons, then read the panel's state field and the captured log lines.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BuildingWarningMenuTests : EngineTest
{
	[Fact]
	public void OpenScalesInRefreshesThePanelsAndEachButtonAnswersOnce()
	{
		var menu = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/BuildingWarningMenu")) as GameObject).GetComponent<BuildingWarningMenu>();
		Transform dialog = menu.transform.Find("dialogObject");
		var answers = new System.Collections.Generic.List<bool>();

		// Open sets the label at once, but the dialog starts at zero scale and reaches full scale
		// within 0.15 seconds of engine time, refreshing the panel exactly once.
		menu.Open("Remove it?", answers.Add);
		Assert.Equal("Remove it?", Find<UILabel>("infoLabel").text);
		Assert.Equal(Vector3.zero, dialog.localScale);
		EngineLoop.Run(0.15f);
		Assert.Equal(Vector3.one, dialog.localScale);
		Assert.Equal(1, Find<UIPanel>("Panel").refreshCount);

		// Each button reports one answer, true for Action and false for Close, and hides the whole
		// menu object.
		Click("Button Action");
		Assert.Equal(new[] { true }, answers);
		Assert.False(menu.gameObject.activeSelf);

		menu.Open("Again?", answers.Add);
		EngineLoop.Run(0.15f);
		Click("Button Close");
		Assert.Equal(new[] { true, false }, answers);

		// Opening without a callback still lets Close hide the menu, and the answer count stays at
		// two, so the earlier callback is not kept across opens.
		menu.Open("No callback");
		Click("Button Close");
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(2, answers.Count);
	}
}

public class SocketIOTests : EngineTest
{
	private static string s_Url;

	/// <summary>The server .ci/run started, or one started here with node.</summary>
	private static string Url()
	{
		// The address is resolved once per run and then cached. An environment variable wins;
		// otherwise the stub server script is started, and its first output line, which must begin
		// with "listening on ", gives the URL. The process is killed when the domain exits.
		s_Url = s_Url ?? Environment.GetEnvironmentVariable("SOCKETIO_URL");
		if (s_Url == null) {
			var node = Process.Start(new ProcessStartInfo("node", "\"" + SampleData("../../stubs/socketio/server.js") + "\" 0") { RedirectStandardOutput = true });
			AppDomain.CurrentDomain.ProcessExit += (s, e) => node.Kill();
			s_Url = node.StandardOutput.ReadLine().Substring("listening on ".Length);
		}
		return s_Url;
	}

	private static SocketIOTest Panel(string url)
	{
		var obj = new GameObject("SocketIOTest");
		// The object stays inactive while the component is added, because Unity runs no Awake or
		// OnEnable on an inactive object. That way m_URL is set before the component's start-up
		// code sees it, and the frame afterwards lets it draw its controls.
		obj.SetActive(false);
		SocketIOTest panel = obj.AddComponent<SocketIOTest>();
		panel.m_URL = url;
		obj.SetActive(true);
		EngineLoop.Frame();
		return panel;
	}

	private static void Press(string caption)
	{
		// The extra frame lets the pressed button's handler run before the next assertion.
		GUI.Press(caption);
		EngineLoop.Frame();
	}

	[Fact]
	public void ConnectsLogsTheMessageClosesAndClears()
	{
		SocketIOTest panel = Panel(Url());
		Assert.Equal(new[] { "button Connect", "button Close", "button Clear", "field " + Url() }, GUI.Controls);

		Press("Connect");
		// The state is read right after the press, before any server reply; it becomes PushClose
		// only once the welcome message has been logged.
		Assert.Equal(SocketIOTest.State.Connecting, panel.m_State);
		Assert.True(EngineLoop.RunUntil(() => Logs.Exists(l => l.StartsWith("Log: message:welcome")), 10f));
		Assert.Equal(SocketIOTest.State.PushClose, panel.m_State);

		Press("Close");
		Assert.Equal(SocketIOTest.State.Closing, panel.m_State);
		Assert.True(EngineLoop.RunUntil(() => Logs.Exists(l => l.StartsWith("Log: SocketConnectionClosed:")), 10f));
		Press("Clear");
		Assert.Equal(SocketIOTest.State.PushConnect, panel.m_State);
		Assert.Contains("Log: SocketClear:", Logs);
	}

	[Fact]
	public void AnErrorDropsTheClientOnlyWhileConnectingOrClosing()
	{
		SocketIOTest panel = Panel("http://127.0.0.1:1/");
		GUI.Type("http://127.0.0.1:9/");
		EngineLoop.Frame();
		Assert.Equal("http://127.0.0.1:9/", panel.m_URL);

		Press("Connect");
		Assert.True(EngineLoop.RunUntil(() => Logs.Contains("Log: SocketClear:"), 10f));
		Assert.Contains(Logs, l => l.StartsWith("Error: Error:"));
		Assert.Equal(SocketIOTest.State.PushConnect, panel.m_State);
		Press("Connect");
		Assert.Equal(2, Logs.FindAll(l => l == "Log: SocketConnect:http://127.0.0.1:9/").Count);

		// Forcing PushClose and calling the private handler by reflection shows that an error
		// outside Connecting or Closing leaves the state and the one earlier clear untouched.
		panel.m_State = SocketIOTest.State.PushClose;
		MethodInfo onError = typeof(SocketIOTest).GetMethod("SocketError", BindingFlags.Instance | BindingFlags.NonPublic);
		onError.Invoke(panel, new object[] { null, new SocketIOClient.ErrorEventArgs("lost", null) });
		Assert.Equal(SocketIOTest.State.PushClose, panel.m_State);
		Assert.Single(Logs.FindAll(l => l == "Log: SocketClear:"));
	}
}
