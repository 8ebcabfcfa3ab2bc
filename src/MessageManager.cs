using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class MessageManager : Singleton<MessageManager>
{
	private const string PATH_MESSAGES = "Messages";

	private Dictionary<string, string> m_Messages = new Dictionary<string, string>();

	protected override void Awake()
	{
		base.Awake();
		TextAsset table = Resources.Load<TextAsset>(PATH_MESSAGES);
		m_Messages = JsonSerializer.Deserialize<Dictionary<string, string>>(table.text);
	}

	/// <summary>
	/// The message's text; a missing one gives its id, so the gap shows on screen.
	/// </summary>
	public string GetMessage(Message.Common_msg id)
	{
		string text;
		return m_Messages.TryGetValue(id.ToString(), out text) ? text : id.ToString();
	}
}
