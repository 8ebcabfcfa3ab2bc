// Stand-in for the Socket.IO client library the debug panel was written against: the Client
// with its Opened, Message, SocketConnectionClosed and Error events. The work is handed on to
// the SocketIOClient package; its events come back on the engine's frame loop.
using System;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIOClient
{
	public class EventMessage
	{
		public string Event;
		public string MessageText;
	}

	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(EventMessage message) { Message = message; }

		public EventMessage Message { get; private set; }
	}

	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message, Exception exception)
		{
			Message = message;
			Exception = exception;
		}

		public string Message { get; private set; }
		public Exception Exception { get; private set; }
	}

	public class Client
	{
		private readonly SocketIO m_Socket;
		private bool m_Closed;
		private bool m_Opened;
		private readonly System.Collections.Generic.List<EventMessage> m_Early = new System.Collections.Generic.List<EventMessage>();

		public event EventHandler Opened;
		public event EventHandler<MessageEventArgs> Message;
		public event EventHandler SocketConnectionClosed;
		public event EventHandler<ErrorEventArgs> Error;

		public Client(string url)
		{
			m_Socket = new SocketIO(new Uri(url), new SocketIOOptions { Reconnection = false, ConnectionTimeout = TimeSpan.FromSeconds(5) });
			m_Socket.OnConnected += (s, e) => Post(OnOpened);
			m_Socket.OnDisconnected += (s, reason) => Post(OnClosed);
			m_Socket.OnError += (s, error) => Post(() => RaiseError(error, null));
			m_Socket.OnAny((name, context) => {
				// The event's name then its values, as sent; an event without a value gives an empty text.
				var message = new EventMessage { Event = name, MessageText = string.Empty };
				using (JsonDocument values = JsonDocument.Parse(context.RawText)) {
					if (values.RootElement.GetArrayLength() > 1) {
						JsonElement text = values.RootElement[1];
						message.MessageText = text.ValueKind == JsonValueKind.String ? text.GetString() : text.GetRawText();
					}
				}
				Post(() => {
					if (m_Opened) {
						RaiseMessage(message);
					} else {
						m_Early.Add(message);
					}
				});
				return Task.CompletedTask;
			});
		}

		public void Connect()
		{
			m_Closed = false;
			m_Opened = false;
			Watch(m_Socket.ConnectAsync(), null);
		}

		public void Close()
		{
			Watch(m_Socket.DisconnectAsync(), OnClosed);
		}

		/// <summary>The package may hand over a message before the opening: it waits for Opened.</summary>
		private void OnOpened()
		{
			m_Opened = true;
			Raise(Opened, EventArgs.Empty);
			foreach (EventMessage message in m_Early) {
				RaiseMessage(message);
			}
			m_Early.Clear();
		}

		private void RaiseMessage(EventMessage message)
		{
			if (Message != null) {
				Message(this, new MessageEventArgs(message));
			}
		}

		private void OnClosed()
		{
			if (!m_Closed) {
				m_Closed = true;
				Raise(SocketConnectionClosed, EventArgs.Empty);
			}
		}

		private void Watch(Task task, Action onDone)
		{
			task.ContinueWith(t => Post(() => {
				if (t.IsFaulted) {
					Exception e = t.Exception.GetBaseException();
					RaiseError(e.Message, e);
				} else if (onDone != null) {
					onDone();
				}
			}));
		}

		private void Raise(EventHandler handler, EventArgs e)
		{
			if (handler != null) {
				handler(this, e);
			}
		}

		private void RaiseError(string message, Exception exception)
		{
			if (Error != null) {
				Error(this, new ErrorEventArgs(message, exception));
			}
		}

		private static void Post(Action action)
		{
			EngineLoop.Post(action);
		}
	}
}
