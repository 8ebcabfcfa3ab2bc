// Stand-in for the Unity engine's Resources and GUI.
// Resources.Load gives a text asset from the Resources folder beside the program, or a blank
// placeholder prefab: a GameObject with the component that the path names, its serialized
// fields filled with blank child objects as the engine's deserializer would leave them. The
// game's prefab notes (Resources/Prefabs.json, by path, or by a path's start ending in "*")
// name the objects, choose the component of an abstract field, add components, point fields at
// other prefabs, wire the buttons, mark the colliders that cover the screen and give clips, where
// the game's code depends on them.
// GUI records the controls drawn in OnGUI; the host presses a button by its caption or types
// into the text field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		private static JsonElement? s_Notes;

		public static string Root { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		/// <summary>
		/// Unity gives null for a path with no asset behind it. Here such a path still gives a
		/// TextAsset if a .json or .txt file of that name lies under Root. Otherwise it gives a
		/// placeholder prefab built from the type named by the path's last part or from the prefab
		/// notes. The result is null only when neither of these fits.
		/// </summary>
		public static Object Load(string path)
		{
			Object asset;
			if (!s_Loaded.TryGetValue(path, out asset)) {
				asset = LoadText(path) ?? BuildPrefab(path);
				if (asset != null) {
					s_Loaded[path] = asset;
				}
			}
			return asset;
		}

		/// <summary>
		/// This does nothing in this stub. Unity frees the assets that are no longer referenced and
		/// returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		private static Object LoadText(string path)
		{
			// Only .json and .txt files become text assets here. Unity also makes TextAssets from
			// other text extensions, such as .bytes, .csv and .xml.
			foreach (string ext in new[] { ".json", ".txt" }) {
				string file = System.IO.Path.Combine(Root, path + ext);
				if (File.Exists(file)) {
					return new TextAsset(File.ReadAllText(file)) { name = path };
				}
			}
			return null;
		}

		private static GameObject BuildPrefab(string path)
		{
			string typeName = System.IO.Path.GetFileNameWithoutExtension(path);
			Type type = FindType(typeName);
			JsonElement notes;
			bool hasNotes = Notes().TryGetProperty(path, out notes);
			foreach (JsonProperty entry in Notes().EnumerateObject()) {
				if (!hasNotes && entry.Name.EndsWith("*") && path.StartsWith(entry.Name.TrimEnd('*'))) {
					hasNotes = true;
					notes = entry.Value;
				}
			}
			if ((type == null || !typeof(Component).IsAssignableFrom(type)) && !hasNotes) {
				return null;
			}
			var root = new GameObject(typeName, false);
			var objects = new Dictionary<string, GameObject> { { string.Empty, root } };
			var fields = new Dictionary<string, Action<object>>();
			if (type != null && typeof(Component).IsAssignableFrom(type)) {
				Fill(root.AttachComponent(type), root, string.Empty, objects, fields, hasNotes ? notes : default(JsonElement), 0);
			}
			if (hasNotes) {
				foreach (JsonProperty note in notes.EnumerateObject()) {
					ApplyNote(note, root, objects, fields);
				}
			}
			return root;
		}

		private static void Fill(Component component, GameObject owner, string prefix, Dictionary<string, GameObject> objects, Dictionary<string, Action<object>> fields, JsonElement notes, int depth)
		{
			foreach (FieldInfo field in Serialization.Fields(component.GetType(), true)) {
				Type fieldType = field.FieldType;
				object value = field.GetValue(component);
				string key = prefix + field.Name;
				fields[key] = v => field.SetValue(component, v);
				if (value == null && (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType))) {
					var child = new GameObject(field.Name);
					child.transform.SetParent(owner.transform, false);
					objects[key] = child;
					if (fieldType == typeof(GameObject)) {
						field.SetValue(component, child);
						continue;
					}
					if (fieldType == typeof(Transform)) {
						field.SetValue(component, child.transform);
						continue;
					}
					JsonElement note, typeName;
					if (notes.ValueKind == JsonValueKind.Object && notes.TryGetProperty(key, out note) && note.TryGetProperty("type", out typeName)) {
						fieldType = FindType(typeName.GetString());
					}
					Component part = child.AttachComponent(fieldType == typeof(Collider) ? typeof(BoxCollider) : fieldType);
					field.SetValue(component, part);
					if (part is MonoBehaviour && depth < 3) {
						Fill(part, child, key + "/", objects, fields, notes, depth + 1);
					}
				} else if (value == null && !fieldType.IsArray && fieldType.IsClass && !typeof(Object).IsAssignableFrom(fieldType) && fieldType != typeof(string) && !typeof(IList).IsAssignableFrom(fieldType)) {
					field.SetValue(component, Activator.CreateInstance(fieldType, true));
				} else if (value is Array && !typeof(Object).IsAssignableFrom(fieldType.GetElementType()) && fieldType.GetElementType().IsClass) {
					var array = (Array)value;
					for (int i = 0; i < array.Length; i++) {
						if (array.GetValue(i) == null) {
							array.SetValue(Activator.CreateInstance(fieldType.GetElementType(), true), i);
						}
					}
				}
			}
		}

		private static void ApplyNote(JsonProperty note, GameObject root, Dictionary<string, GameObject> objects, Dictionary<string, Action<object>> fields)
		{
			GameObject obj;
			if (note.Name.StartsWith("+")) {
				obj = new GameObject(note.Name.Substring(1));
				obj.transform.SetParent(root.transform, false);
				objects[note.Name] = obj;
			} else if (!objects.TryGetValue(note.Name, out obj)) {
				Debug.LogError("Prefab note for a missing object: " + note.Name);
				return;
			}
			JsonElement value;
			if (note.Value.TryGetProperty("prefab", out value)) {
				fields[note.Name](Load(value.GetString()));
				EngineLoop.DestroyNow(obj);
				return;
			}
			if (note.Value.TryGetProperty("parent", out value)) {
				obj.transform.SetParent(objects[value.GetString()].transform, false);
			}
			if (note.Value.TryGetProperty("name", out value)) {
				obj.name = value.GetString();
			}
			if (note.Value.TryGetProperty("active", out value)) {
				obj.m_ActiveSelf = value.GetBoolean();
			}
			if (note.Value.TryGetProperty("disable", out value)) {
				((Behaviour)obj.GetComponent(FindType(value.GetString()))).enabled = false;
			}
			if (note.Value.TryGetProperty("add", out value)) {
				foreach (JsonElement typeName in value.EnumerateArray()) {
					Component part = obj.AttachComponent(FindType(typeName.GetString()));
					if (part is MonoBehaviour) {
						Fill(part, obj, note.Name + "/", objects, fields, default(JsonElement), 1);
					}
				}
			}
			if (note.Value.TryGetProperty("coversScreen", out value)) {
				obj.GetComponent<Collider>().m_CoversScreen = value.GetBoolean();
			}
			if (note.Value.TryGetProperty("send", out value)) {
				if (obj.GetComponent<Collider>() == null) {
					obj.AttachComponent(typeof(BoxCollider));
				}
				Component message = obj.AttachComponent(FindType("UIButtonMessage"));
				JsonElement target;
				GameObject receiver = note.Value.TryGetProperty("target", out target) ? objects[target.GetString()] : root;
				message.GetType().GetField("target").SetValue(message, receiver);
				message.GetType().GetField("functionName").SetValue(message, value.GetString());
			}
			if (note.Value.TryGetProperty("clips", out value)) {
				Animation animation = obj.GetComponent<Animation>() ?? (Animation)obj.AttachComponent(typeof(Animation));
				foreach (JsonProperty clip in value.EnumerateObject()) {
					animation.AddClip(new AnimationClip { length = clip.Value.GetSingle() }, clip.Name);
				}
			}
		}

		private static JsonElement Notes()
		{
			if (s_Notes == null) {
				string file = System.IO.Path.Combine(Root, "Prefabs.json");
				s_Notes = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)).RootElement : JsonDocument.Parse("{}").RootElement;
			}
			return s_Notes.Value;
		}

		internal static Type FindType(string typeName)
		{
			Type type;
			if (!s_Types.TryGetValue(typeName, out type)) {
				type = AppDomain.CurrentDomain.GetAssemblies()
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
					.FirstOrDefault(t => t.Name == typeName && (t.Namespace == null || t.Namespace == "UnityEngine"));
				s_Types[typeName] = type;
			}
			return type;
		}
	}

	public static class GUI
	{
		private static readonly List<string> s_Drawing = new List<string>();
		private static string s_Press;
		private static string s_Typed;

		/// <summary>The controls drawn in the last frame, as "button Caption" or "field text".</summary>
		public static IList<string> Controls { get; private set; } = new List<string>();

		/// <summary>The host presses the button with this caption in the next frame.</summary>
		public static void Press(string caption) { s_Press = caption; }

		/// <summary>The host types this text into the text field in the next frame.</summary>
		public static void Type(string text) { s_Typed = text; }

		internal static void BeginFrame() { s_Drawing.Clear(); }

		internal static void EndFrame()
		{
			Controls = s_Drawing.ToList();
			s_Press = null;
			s_Typed = null;
		}

		/// <summary>
		/// The position is ignored in this stub, unlike Unity, which draws and hit-tests the button
		/// inside that rectangle. Every button drawn with the pressed caption returns true in that
		/// frame.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			s_Drawing.Add("button " + text);
			return s_Press == text;
		}

		/// <summary>
		/// Every text field drawn in the frame takes the typed text whole. Unity changes only the
		/// field that has keyboard focus.
		/// </summary>
		public static string TextField(Rect position, string text)
		{
			if (s_Typed != null) {
				text = s_Typed;
			}
			s_Drawing.Add("field " + text);
			return text;
		}
	}
}
