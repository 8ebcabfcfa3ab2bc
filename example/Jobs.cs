// The example's jobs: each calls the game's code the way its caller would, with input.json's
// section of the same name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Runs one job per call, chosen by name, against that job's section of the input. The only state
/// kept between calls is the input and the screen opened last, which Refresh and Skip work on.
/// </summary>
public class Jobs
{
	private readonly JsonElement m_Input;

	public Jobs(JsonElement input)
	{
		m_Input = input;
	}

	/// <summary>
	/// Upper-cases the first letter of the job name to find the public method, so "resultchara"
	/// runs Resultchara and "move" runs Move. A name that matches no public method is reported, and
	/// nothing runs.
	/// </summary>
	public void Run(string name)
	{
		// GetMethod looks only at public members, so the private helpers here (Items, Read,
		// OpenScreen and the rest) can never be run as jobs.
		var method = GetType().GetMethod(char.ToUpper(name[0]) + name.Substring(1));
		if (method == null) {
			Console.WriteLine("unknown job: " + name);
			return;
		}
		JsonElement section;
		// A missing section leaves the default JsonElement, whose kind is Undefined. Jobs that
		// ignore their input, such as Path and World, still run, but any GetProperty call on it
		// throws InvalidOperationException.
		m_Input.TryGetProperty(name, out section);
		method.Invoke(this, new object[] { section });
	}

	private static Vector3 ToVector3(JsonElement e)
	{
		// Takes two or three numbers and sets a missing z to 0, so [2, 4] gives (2, 4, 0).
		return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e.GetArrayLength() > 2 ? e[2].GetSingle() : 0f);
	}

	/// <summary>An operation that no operator handles.</summary>
	private class WaitOperation : Operation { }

	// 1. Operator.ExecuteOperations: the events around a batch, ignoring, an unhandled operation.
	public void Operations(JsonElement input)
	{
		var obj = new GameObject("Player");
		obj.AddComponent<Player>();
		var opr = obj.AddComponent<PlayerOperator>();
		// One frame runs before the handlers are attached, so anything the components print on
		// their first frame is not counted here.
		EngineLoop.Frame();
		opr.OperationsExecuting += (s, e) => Console.WriteLine("Executing: " + e.Operations.Length + " operation(s)");
		opr.OperationsExecuted += (s, e) => Console.WriteLine("Executed: " + e.Operations.Length + " operation(s)");
		opr.OperationsIgnored += (s, e) => Console.WriteLine("Ignored: " + e.Operations.Length + " operation(s)");

		foreach (JsonElement batch in input.GetProperty("batches").EnumerateArray()) {
			// The ignore flag is set again for each batch, so a batch marked to be ignored does
			// not carry the flag over to the next one.
			opr.IgnoreOperations = batch.GetProperty("ignore").GetBoolean();
			var ops = new List<Operation>();
			foreach (JsonElement op in batch.GetProperty("operations").EnumerateArray()) {
				// Any type other than "move" becomes a WaitOperation, which no operator handles,
				// so the input can feed in the unhandled case.
				if (op.GetProperty("type").GetString() == "move") {
					Vector3 d = ToVector3(op.GetProperty("direction"));
					ops.Add(new MoveOperation(d.x, d.y, d.z, op.GetProperty("speed").GetSingle()));
				} else {
					ops.Add(new WaitOperation());
				}
			}
			Console.WriteLine("batch of " + ops.Count + (opr.IgnoreOperations ? ", ignoring" : string.Empty));
			opr.ExecuteOperations(ops.ToArray());
		}
		// The frame after Destroy lets the destroy take effect before the next job starts.
		UnityEngine.Object.Destroy(obj);
		EngineLoop.Frame();
	}

	// 2. PlayerOperator + MoveOperation: the player walks to position + direction x speed.
	public void Move(JsonElement input)
	{
		var obj = new GameObject("Player");
		obj.transform.position = ToVector3(input.GetProperty("start"));
		Player player = obj.AddComponent<Player>();
		var opr = obj.AddComponent<PlayerOperator>();
		EngineLoop.Frame();

		Vector3 d = ToVector3(input.GetProperty("direction"));
		opr.ExecuteOperations(new MoveOperation(d.x, d.y, d.z, input.GetProperty("speed").GetSingle()));
		Console.WriteLine("from " + obj.transform.position + " to " + player.TargetPosition + ", facing " + player.TargetRotate.eulerAngles);
		// Until the player stands at its target, facing it.
		System.Func<bool> busy = () => player.IsMoving || Quaternion.Angle(obj.transform.rotation, player.TargetRotate) > 0f;
		// At most 999 frames run, so a player that never arrives still ends the job. A line prints
		// on every fifth frame and on the frame the player settles, so arriving on frame 12 prints
		// frames 5, 10 and 12.
		for (int frame = 1; busy() && frame < 1000; frame++) {
			EngineLoop.Frame();
			if (frame % 5 == 0 || !busy()) {
				Console.WriteLine("frame " + frame + ": " + obj.transform.position + " rotation " + obj.transform.rotation.eulerAngles);
			}
		}
		UnityEngine.Object.Destroy(obj);
		EngineLoop.Frame();
	}

	// 3. The log handlers: a stream, a file and the console.
	public void Log(JsonElement input)
	{
		var stream = new MemoryStream();
		string file = input.GetProperty("file").GetString();
		// Each record goes to all three handlers in this order. FileMode.Create creates or
		// truncates the file, and neither UTF-8 encoding writes a byte-order mark.
		var handlers = new LogHandler[] {
			new StreamHandler(stream, new UTF8Encoding(false)),
			new FileHandler(file, FileMode.Create, new UTF8Encoding(false)),
			new UnityConsoleHandler(),
		};
		foreach (JsonElement r in input.GetProperty("records").EnumerateArray()) {
			// Enum.Parse is case-sensitive here, so the level must spell a LogLevel member
			// exactly; any other text throws ArgumentException.
			var record = new LogRecord((LogLevel)Enum.Parse(typeof(LogLevel), r.GetProperty("level").GetString()), r.GetProperty("message").GetString());
			foreach (LogHandler handler in handlers) {
				handler.Handle(record);
			}
			// The stream length after each record shows how many bytes the stream handler has
			// written so far.
			Console.WriteLine("stream now holds " + stream.Length + " bytes");
		}
		((StreamHandler)handlers[1]).Close();
		Console.WriteLine("stream:");
		Console.Write(Encoding.UTF8.GetString(stream.ToArray()));
		Console.WriteLine("file " + file + ":");
		Console.Write(File.ReadAllText(file));
		((StreamHandler)handlers[0]).Close();
	}

	// 4. App.Path.
	public void Path(JsonElement input)
	{
		Console.WriteLine("ExternalResources: " + App.Path.ExternalResources);
		Console.WriteLine("PublishEventBanners: " + App.Path.PublishEventBanners);
		Console.WriteLine("ProjectRoot: " + App.Path.ProjectRoot);
		Console.WriteLine("AssetBundle.ImportDir: " + App.Path.AssetBundle.ImportDir);
		Console.WriteLine("AssetBundle.ExportDir: " + App.Path.AssetBundle.ExportDir);
	}

	// 5. PlaneArea.CheckInsidePos, for points and for transforms.
	public void Plane(JsonElement input)
	{
		Vector2[] polygon = input.GetProperty("polygon").EnumerateArray().Select(p => new Vector2(p[0].GetSingle(), p[1].GetSingle())).ToArray();
		Transform[] corners = polygon.Select(p => new GameObject("Corner") { }.transform).ToArray();
		for (int i = 0; i < polygon.Length; i++) {
			// Polygon y becomes world z, and every corner sits at height 5 while the checked
			// transform sits at -3. The two printed answers for a point agree only if the
			// transform overload works on x and z and ignores height.
			corners[i].position = new Vector3(polygon[i].x, 5f, polygon[i].y);
		}
		foreach (JsonElement p in input.GetProperty("points").EnumerateArray()) {
			var point = new Vector2(p[0].GetSingle(), p[1].GetSingle());
			var check = new GameObject("Check").transform;
			check.position = new Vector3(point.x, -3f, point.y);
			Console.WriteLine(point + ": " + (PlaneArea.CheckInsidePos(polygon, point) ? "inside" : "outside")
				+ ", as transforms " + (PlaneArea.CheckInsidePos(corners, check) ? "inside" : "outside"));
			UnityEngine.Object.Destroy(check.gameObject);
		}
		foreach (Transform t in corners) {
			UnityEngine.Object.Destroy(t.gameObject);
		}
		EngineLoop.Frame();
	}

	// 6. Player: the shield break ending, its effect, and passive skills by category.
	public void Player(JsonElement input)
	{
		var obj = new GameObject("Player");
		Player player = obj.AddComponent<Player>();
		player.m_shieldType = (Player.ShieldType)Enum.Parse(typeof(Player.ShieldType), input.GetProperty("shieldType").GetString());
		player.m_shieldLevel = input.GetProperty("shieldLevel").GetInt32();
		// The player is put straight into the broken state with the given break time, without
		// anything having broken the shield.
		player.IsShieldBreak = true;
		player.ShieldBreakTime = input.GetProperty("shieldBreakTime").GetSingle();
		player.onRecoveryShieldBreak = () => Console.WriteLine("onRecoveryShieldBreak called");
		var effect = new GameObject("ShieldDisableEffect");
		// The effect lives on its own object, so after DestroyShieldDisableEffect the job can
		// report whether that object survives separately from the player's field.
		player.m_DisableGurdEffect = effect.AddComponent<EffectController>();
		foreach (JsonElement skill in input.GetProperty("passiveSkills").EnumerateArray()) {
			player.PassiveSkills.Add(new PassiveSkill((Refer.PassiveSkillCategory)Enum.Parse(typeof(Refer.PassiveSkillCategory), skill.GetString())));
		}

		Console.WriteLine(ShieldState(player));
		// The state prints after each of the two calls, so the second call shows what
		// RemoveShieldDisable does once the break is already over.
		for (int i = 1; i <= 2; i++) {
			Console.WriteLine("RemoveShieldDisable #" + i);
			player.RemoveShieldDisable();
			Console.WriteLine(ShieldState(player));
		}
		Console.WriteLine("effect alive: " + (bool)effect);
		player.DestroyShieldDisableEffect();
		Console.WriteLine("DestroyShieldDisableEffect: effect alive: " + (bool)effect + ", field " + (player.m_DisableGurdEffect == null ? "cleared" : "set"));
		// Every category is looked up, NONE included, so a category with no skill prints "none".
		foreach (Refer.PassiveSkillCategory category in Enum.GetValues(typeof(Refer.PassiveSkillCategory))) {
			PassiveSkill found = player.GetPassiveSkill(category);
			Console.WriteLine("GetPassiveSkill(" + category + "): " + (found == null ? "none" : "category " + found.Category));
		}
		UnityEngine.Object.Destroy(obj);
		EngineLoop.Frame();
	}

	// 7. The world map again, as a scene that leaves for it would open it.
	public void World(JsonElement input)
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, false);
		EngineLoop.Run(1f);
	}

	/// <summary>The screen a job opened last; the next screen job replaces it.</summary>
	private GameObject m_Screen;

	/// <summary>
	/// Keeps one screen at a time. It destroys the previous screen, copies the prefab from
	/// Resources, places it under the system GUI camera, and returns the requested component, or
	/// null if the prefab lacks it.
	/// </summary>
	private T OpenScreen<T>(string prefab) where T : Component
	{
		if (m_Screen != null) {
			UnityEngine.Object.Destroy(m_Screen);
		}
		// The "as GameObject" cast gives null when the resource is missing or is not a GameObject,
		// and the lines below then throw.
		m_Screen = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
		// Reparenting keeps the world position and scale, so local scale and position are reset
		// afterwards to put the screen at the camera's origin at its own size.
		m_Screen.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		m_Screen.transform.localScale = Vector3.one;
		m_Screen.transform.localPosition = Vector3.zero;
		return m_Screen.GetComponent<T>();
	}

	private static List<ItemModel.Param> Items(JsonElement input)
	{
		// The model types hold their values in public fields, which System.Text.Json reads only
		// when the options include fields.
		return JsonSerializer.Deserialize<List<ItemModel.Param>>(input.GetProperty("items").GetRawText(), NetworkManager.JsonOptions);
	}

	private static void Pushed(ItemModel.Param item)
	{
		Console.WriteLine("pushed: " + item.iId + " " + item.name + " x" + item.num);
	}

	// 11. The other items' grid.
	public void Otheritems(JsonElement input)
	{
		var list = OpenScreen<UI_OtherItemList>("UI/Prefabs/UI_OtherItemList");
		list.OnPushItem = Pushed;
		list.Open(Items(input));
	}

	// 11, 12. New counts for the list open, as after coming back to it.
	public void Refresh(JsonElement input)
	{
		// m_Screen must hold one of the two lists. The other-items list is tried first and
		// anything else is taken to be a rune list, so calling this before Otheritems or Runes
		// throws.
		if (m_Screen.GetComponent<UI_OtherItemList>() != null) {
			m_Screen.GetComponent<UI_OtherItemList>().RefreshItems(Items(input));
		} else {
			m_Screen.GetComponent<UI_RuneList>().RefreshItems(Items(input));
		}
		EngineLoop.Frame();
	}

	// 12. The rune rows.
	public void Runes(JsonElement input)
	{
		var list = OpenScreen<UI_RuneList>("UI/Prefabs/UI_RuneList");
		list.OnPushItem = Pushed;
		list.Open(Items(input));
	}

	// 13. One item row.
	public void Itemrow(JsonElement input)
	{
		var row = OpenScreen<UI_ItemListItem>("UI/Prefabs/UI_ItemListItem");
		row.m_OnClick = (r) => Console.WriteLine("clicked: " + r.m_Item.iId + " " + r.m_Item.name);
		row.Setup(JsonSerializer.Deserialize<ItemModel.Param>(input.GetProperty("item").GetRawText(), NetworkManager.JsonOptions));
	}

	// 14. The gallery's rooms.
	public void Gallery(JsonElement input)
	{
		Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo = input.GetProperty("roomMaxNo").GetInt32();
		var gallery = OpenScreen<UI_GalleryRoomList>("UI/Prefabs/UI_GalleryRoomList");
		gallery.Open((roomNo) => Console.WriteLine("room chosen: " + roomNo), input.GetProperty("currentRoomNo").GetInt32());
		EngineLoop.Frame();
	}

	private static T Read<T>(JsonElement input, string name)
	{
		return JsonSerializer.Deserialize<T>(input.GetProperty(name).GetRawText(), NetworkManager.JsonOptions);
	}

	// 15. A unit's row of the quest result: stats, model, the exp count-up with level-ups.
	public void Resultchara(JsonElement input)
	{
		var row = OpenScreen<UI_ResultCharaListItem>("UI/Prefabs/UI_ResultCharaListItem");
		row.Open(Read<UnitModel.Param>(input, "unit"), Read<QuestCompleteModel.UserCard>(input, "userCard"), () => Console.WriteLine("row complete"));
	}

	// 15. A tap on the result screen skips the count-up.
	public void Skip(JsonElement input)
	{
		m_Screen.GetComponent<UI_ResultCharaListItem>().Skip();
		EngineLoop.Frame();
	}

	// 16. The SP boxes: every kind of reward, boxes dropped and opened, pages of ten.
	public void Spbox(JsonElement input)
	{
		var spbox = OpenScreen<UI_ResultGetSpBox>("UI/Prefabs/UI_ResultGetSpBox");
		UnityEngine.Object boxAsset = Resources.Load(UI_ResultGetSpBox.GetSpBoxPath(input.GetProperty("spDropId").GetInt32()));
		bool added = false;
		// AddListItemData runs as a coroutine, and Then sets the flag when it ends. RunUntil runs
		// frames until the flag is set or the 10f limit passes.
		spbox.StartCoroutine(Then(spbox.AddListItemData(boxAsset, Read<QuestCompleteModel.RewardInfo>(input, "rewards")), () => added = true));
		EngineLoop.RunUntil(() => added, 10f);
		JsonElement other;
		// The "other" reward is optional. When it is present, its image is loaded through
		// ResourceManager and frames run until the load callback fires; if that takes longer than
		// the limit, image is still null and AddListTextureData throws.
		if (input.TryGetProperty("other", out other)) {
			var reward = Read<QuestCompleteModel.OtherRewardInfo>(input, "other");
			AssetModel image = null;
			Singleton<ResourceManager>.I.LoadAsyncRequest(reward.imagePath, spbox, (a) => image = a);
			EngineLoop.RunUntil(() => image != null, 10f);
			spbox.AddListTextureData(boxAsset, image.asset as Texture2D, reward);
		}
		spbox.Open(() => Console.WriteLine("SP boxes closed"));
	}

	// 16. A picture reward with a link.
	public void Spboxlink(JsonElement input)
	{
		// Follows the same steps as Spbox; Run passes it the "spboxlink" section, so only the
		// input differs.
		Spbox(input);
	}

	private static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action then)
	{
		yield return routine;
		then();
	}

	// 17. The stamp received.
	public void Stamp(JsonElement input)
	{
		var stamp = OpenScreen<UI_ResultGetStamp>("UI/Prefabs/UI_ResultGetStamp");
		stamp.Setup(Read<StampModel.StampReceiveParam>(input, "stamp"));
		stamp.Open(() => Console.WriteLine("stamp closed"));
	}

	// 18. The building warning.
	public void Warning(JsonElement input)
	{
		var menu = OpenScreen<BuildingWarningMenu>("UI/Prefabs/BuildingWarningMenu");
		menu.Open(input.GetProperty("message").GetString(), (ok) => Console.WriteLine("answer: " + ok));
	}

	// 19. The Socket.IO debug panel, drawn with GUI: press its buttons and type its URL.
	public void Socketio(JsonElement input)
	{
		var panel = new GameObject("SocketIOTest");
		// The object is inactive while the component is added and its URL set. Awake and OnEnable
		// therefore run only on SetActive(true), and they already see the URL. The SOCKETIO_URL
		// environment variable, when set, takes priority over the input's url.
		panel.SetActive(false);
		panel.AddComponent<SocketIOTest>().m_URL = Environment.GetEnvironmentVariable("SOCKETIO_URL") ?? input.GetProperty("url").GetString();
		panel.SetActive(true);
		EngineLoop.Frame();
	}

	private static string ShieldState(Player p)
	{
		return "shield " + p.m_shieldType + " level " + p.m_shieldLevel + ", break " + p.IsShieldBreak + ", break time " + p.ShieldBreakTime;
	}
}
