// Stand-in for the Unity engine's small services: Debug (printed to the console), Random,
// Application (OpenURL only logs what would open), LayerMask, the serialization attributes,
// textures, text assets and legacy Animation clips. Only what the game's scripts call.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception,
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception)
		{
			string at = exception.StackTrace == null ? string.Empty : " " + exception.StackTrace.Split('\n')[0].Trim();
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + at);
		}

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
			Application.OnLog(text, type);
		}
	}

	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		public static float value { get { return (float)s_Random.NextDouble(); } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void OnLog(string text, LogType type)
		{
			if (logMessageReceived != null) {
				logMessageReceived(text, string.Empty, type);
			}
		}

		/// <summary>There is no browser here: the address is logged.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("[OpenURL] " + url);
		}
	}

	/// <summary>The device's preferences, kept in memory for the run; the host may fill them first.</summary>
	public static class PlayerPrefs
	{
		private static readonly System.Collections.Generic.Dictionary<string, string> s_Strings = new System.Collections.Generic.Dictionary<string, string>();

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return s_Strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) { s_Strings[key] = value; }

		public static void DeleteAll() { s_Strings.Clear(); }
	}

	public static class LayerMask
	{
		/// <summary>The project's layers: the engine's built-in ones, then the game's own.</summary>
		private static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "WCAT_UI", "WCAT_UI (3D)" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_Layers, layerName);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG header; the pixels are not needed here.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') {
				return false;
			}
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public sealed class AnimationClip : Object
	{
		public float length;
	}

	/// <summary>Legacy animation: plays named clips, each lasting its clip's length.</summary>
	public sealed class Animation : Behaviour
	{
		[SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];
		private string m_Playing;

		public void AddClip(AnimationClip clip, string newName)
		{
			clip.name = newName;
			Array.Resize(ref m_Clips, m_Clips.Length + 1);
			m_Clips[m_Clips.Length - 1] = clip;
		}

		/// <summary>A placeholder's clip named with "*" answers every name it matches.</summary>
		public AnimationClip GetClip(string clipName)
		{
			return Array.Find(m_Clips, c => c.name == clipName)
				?? Array.Find(m_Clips, c => c.name.Contains('*') && System.Text.RegularExpressions.Regex.IsMatch(clipName, "^" + System.Text.RegularExpressions.Regex.Escape(c.name).Replace("\\*", ".*") + "$"));
		}

		public bool Play(string clipName)
		{
			if (GetClip(clipName) == null) {
				return false;
			}
			m_Playing = clipName;
			return true;
		}

		public void CrossFade(string clipName) { Play(clipName); }

		internal override void CopyEngineState(Component source)
		{
			base.CopyEngineState(source);
			m_Clips = ((Animation)source).m_Clips;
		}

		internal override string Describe() { return m_Playing == null ? null : "animation " + m_Playing; }
	}
}
