/*
 * A hand-driven test harness for a Socket.IO client, with Connect, Close and Clear buttons and a
 * URL field drawn through immediate-mode GUI. SocketConnect creates the client, subscribes four
 * handlers and sets Connecting. The Opened event moves the state to PushClose and SocketClose
 * moves it to Closing. SocketClear unsubscribes the handlers, drops the client and returns to
 * PushConnect. Only the error handler reads m_State.
 */
using System;
using UnityEngine;

public class SocketIOTest : MonoBehaviour {

	public string m_URL;

	public enum State {
		PushConnect,
		Connecting,
		PushClose,
		Closing,
	}
	public State m_State;

	SocketIOClient.Client m_Client;

	void Start () {
	}

	void OnDestroy () {
		SocketClose();
		SocketClear();
	}

	void SocketConnect() {

		// Only one client exists at a time, so Clear must run before connecting to a different
		// URL.
		if (m_Client != null) return;

		Debug.Log("SocketConnect:" + m_URL);
		m_Client = new SocketIOClient.Client(m_URL);
		m_Client.Opened += SocketOpened;
		m_Client.Message += SocketMessage;
		m_Client.SocketConnectionClosed += SocketConnectionClosed;
		m_Client.Error += SocketError;

		m_State = State.Connecting;

		m_Client.Connect();
	}

	void SocketOpened(object sender, EventArgs e) {
		Debug.Log("Opened:" + sender + "," + e);
		m_State = State.PushClose;
	}
	void SocketMessage(object sender, SocketIOClient.MessageEventArgs e) {
		Debug.Log("Message:" + sender + "," + (e == null ? "(null)" : e.Message.Event + "," + e.Message.MessageText));
		if (e != null && e.Message.Event == "message") {
			var msg = e.Message.MessageText;
			Debug.Log("message:" + msg);
		}
	}
	void SocketConnectionClosed(object sender, EventArgs e) {
		Debug.Log("SocketConnectionClosed:" + sender + "," + e);
	}
	void SocketError(object sender, SocketIOClient.ErrorEventArgs e) {
		Debug.LogError("Error:" + sender + "," + e.Exception + "," + e.Message);
		// An error while connecting or closing tears the client down; in any other state an error
		// is only logged.
		switch (m_State) {
		case State.Connecting:
		case State.Closing:
			SocketClear();
			break;
		}
	}

	void SocketClose() {
		if (m_Client == null) return;

		Debug.Log("SocketClose:");
		m_State = State.Closing;
		m_Client.Close();
	}

	void SocketClear() {
		if (m_Client == null) return;

		Debug.Log("SocketClear:");
		m_State = State.PushConnect;
		m_Client.Opened -= SocketOpened;
		m_Client.Message -= SocketMessage;
		m_Client.SocketConnectionClosed -= SocketConnectionClosed;
		m_Client.Error -= SocketError;
		m_Client = null;
	}

	void OnGUI() {

		const int _width = 200;
		const int _height = 30;
		// Buttons stack downward from this object's local position, each 30 px below the last.
		var _rect = new Rect(transform.localPosition.x, transform.localPosition.y, _width, _height);

		if (GUI.Button(_rect, "Connect")) {
			SocketConnect();
		}
		_rect.y += _height;

		if (GUI.Button(_rect, "Close")) {
			SocketClose();
		}
		_rect.y += _height;

		if (GUI.Button(_rect, "Clear")) {
			SocketClear();
		}
		_rect.y += _height;

		m_URL = GUI.TextField(_rect, m_URL);
		_rect.y += _height;
	}
}
