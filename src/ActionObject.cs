/*
 * Serializable definition of one action: its length, loop flag, animation name and a list of timed
 * events, each carrying a hit, an effect, an SE id and a list of executers. The asset-gathering
 * methods walk every event and hand each executer to the OrderingActionTable passed in, collecting
 * effect ids, bullet ids, motion, SE, BGM, image and camera names. At runtime a caller advances
 * the time with GetAddDeltaTime and feeds the result to UpdateTime. UpdateAnime and
 * GetCurrentEvents then compare the previous and current times to restart the animation and pick
 * the events crossed during that frame, handling loop wrap-around.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActionObject
{
	[System.Serializable]
	public class Hit : System.ICloneable
	{
		public string type = string.Empty;
		public Vector3 size = Vector3.one;
		public Vector3 offset = Vector3.zero;
		public string parent = string.Empty;
		public float time = 0.05f;

		/// <summary>
		/// Builds a new Hit field by field; the Vector3 values are structs and are copied by value.
		/// </summary>
		public object Clone()
		{
			Hit new_hit = new Hit();
			new_hit.type = type;
			new_hit.size = size;
			new_hit.offset = offset;
			new_hit.parent = parent;
			new_hit.time = time;

			return new_hit;
		}
	}

	[System.Serializable]
	public class Effect : System.ICloneable
	{
		/// <summary>
		/// An id of zero or less counts as no effect in HasExecutiveEffect and GetEffectIds.
		/// </summary>
		public int id = -1;
		public bool onoff = true;
		public Vector3 offset = Vector3.zero;
		public Vector3 rotate = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public string parent = string.Empty;
		public bool isDependPosition = true;
		public bool isDependRotation = true;
		public bool isDependScale = true;

		public object Clone()
		{
			Effect new_effect = new Effect();
			new_effect.id = id;
			new_effect.onoff = onoff;
			new_effect.offset = offset;
			new_effect.rotate = rotate;
			new_effect.scale = scale;
			new_effect.parent = parent;
			new_effect.isDependPosition = isDependPosition;
			new_effect.isDependRotation = isDependRotation;
			new_effect.isDependScale = isDependScale;
			return new_effect;
		}
	}

	[System.Serializable]
	public class Event
	{
		[SerializeField]
		public float time;
		bool checkHitTimeFlag = false;
		[SerializeField]
		public List<OrderingActionTable.Executer> actions = new List<OrderingActionTable.Executer>();
		[SerializeField]
		public Hit hit = new Hit();
		[SerializeField]
		public Effect effect = new Effect();
		[SerializeField]
		public string seID = string.Empty;

		/// <summary> エフェクトせいせいとかの実行内容があるかどうか </summary>
		public bool HasExecutiveEffect()
		{
			// 低メモリモードでなければ、無問題
			if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
				return true;
			// 以下、低メモリモードが有効時だけ
			// 内容は、攻撃でかつ hit.type が指定されているもの、どれか一つあれば良し
			// エフェクトのみ除外
			if (effect == null)
				return false;
			// In low-memory mode an event counts only if it has a positive effect id plus either a
			// hit type or at least one action. For example, effect 5 with an empty hit type and no
			// actions returns false.
			if (effect.id <= 0)
				return false;
			if (hit != null && !string.IsNullOrEmpty(hit.type))
				return true;
			if (actions != null && actions.Count > 0)
				return true;
			return false;
		}
	}

	[SerializeField]
	public bool isLoop = false;

	[SerializeField]
	public string m_name = string.Empty;
	[SerializeField]
	public string animeName = string.Empty;
	
	[SerializeField]
	public List<Event> events = new List<Event>();
	[SerializeField]
	public float time = 1.0f;

	/// <summary>
	/// Both timers start negative, so after the first UpdateTime old_timer is still below zero,
	/// which makes UpdateAnime start the animation and lets GetEvents include an event at time 0.
	/// </summary>
	private float now_timer = -0.1f;
	private float old_timer = -0.1f;

	/// <summary>
	/// An event rejected by HasExecutiveEffect contributes neither its own effect nor its actions'
	/// effects. Duplicates are kept.
	/// </summary>
	public List<int> GetEffectIds(OrderingActionTable oat) {
		List<int> effects = new List<int>();
		foreach (var e in events)
		{
			if (!e.HasExecutiveEffect())
				continue;
			if (e.effect != null && e.effect.id > 0)
			{
				effects.Add(e.effect.id);
			}
			foreach (var act in e.actions)
			{
				effects.AddRange(oat.GetEffectIds(act));
			}
		}
		return effects;
	}

	/// <summary>
	/// Unlike GetEffectIds, this is not filtered by HasExecutiveEffect.
	/// </summary>
	public List<int> GetBulletPrefabIds(OrderingActionTable oat)
	{
		List<int> ids = new List<int>();
		foreach (var e in events)
		{
			foreach (var act in e.actions)
			{
				ids.AddRange(oat.GetBulletPrefabIds(act));
			}
		}
		return ids;
	}

	public List<string> GetMotionNames(OrderingActionTable oat)
	{
		List<string> names = new List<string>();
		for(int i=0; i < events.Count; i++){
			ActionObject.Event e = events[i];
			for(int j=0; j < e.actions.Count; j++){
				OrderingActionTable.Executer act = e.actions[j];
				names.AddRange(oat.GetMotionNames(act));
			}
		}
		return names;
	}

	/// <summary>
	/// アクション内のSE名称リストを取得
	/// </summary>
	/// <param name="oat"></param>
	/// <param name="o_seNameList"></param>
	public void GetSeNameList(OrderingActionTable oat, List<string> o_seNameList)
	{
		// For each event, its own seID comes first, then its actions' SE names. Everything is
		// appended to the caller's list without removing duplicates.
		int eventCount = events.Count;
		int actionCount = 0;
		for (int j = 0; j < eventCount; j++)
		{
			if (!string.IsNullOrEmpty(events[j].seID)) 
			{
				o_seNameList.Add(events[j].seID);
			}

			actionCount = events[j].actions.Count;
			for (int k = 0; k < actionCount; k++)
			{
				oat.GetSeNameList(events[j].actions[k], o_seNameList);
			}
		}
	}

	/// <summary>
	/// アクション内のBGM名称リストを取得
	/// </summary>
	/// <param name="oat"></param>
	/// <param name="o_BgmNameList"></param>
	public void GetBgmNameList(OrderingActionTable oat, List<string> o_BgmNameList)
	{
		int eventCount = events.Count;
		int actionCount = 0;
		for (int j = 0; j < eventCount; j++)
		{
			actionCount = events[j].actions.Count;
			for (int k = 0; k < actionCount; k++)
			{
				oat.GetBgmNameList(events[j].actions[k], o_BgmNameList);
			}
		}
	}

	/// <summary>
	/// アクション内の画像パスリストを取得
	/// </summary>
	/// <param name="oat"></param>
	/// <param name="o_ImagePathList"></param>
	public void GetImagePathList(OrderingActionTable oat, List<string> o_ImagePathList)
	{
		int eventCount = events.Count;
		int actionCount = 0;
		for (int j = 0; j < eventCount; j++)
		{
			actionCount = events[j].actions.Count;
			for (int k = 0; k < actionCount; k++)
			{
				oat.GetImagePathList(events[j].actions[k], o_ImagePathList);
			}
		}
	}

	/// <summary> アクション内のカメラアニメーション名リストを取得  </summary>
	/// <param name="oat">OAT</param>
	/// <param name="o_cameraAnimeNameList">取得したカメラアニメーション名格納用List</param>
	public void GetCameraAnimationNameList(OrderingActionTable oat, List<string> o_cameraAnimeNameList)
	{
		foreach (Event e in events)
		{
			foreach(OrderingActionTable.Executer executer in e.actions)
			{
				oat.GetCameraAnimationNameList(executer, o_cameraAnimeNameList);
			}
		}
	}

	/// <summary>
	/// Deep-copies the events. Actions with an empty name, or a name the table does not know, are
	/// dropped. The argument list is resized to the count the table declares; for example, 3
	/// declared args and 2 stored ones leave the third null.
	/// </summary>
	public void CopyFrom(OrderingActionTable oat, ActionObject src) {
		m_name = src.m_name;
		animeName = src.animeName;
		isLoop = src.isLoop;
		events = new List<ActionObject.Event>();
		foreach (var e in src.events) {
			ActionObject.Event newe = new ActionObject.Event();
			newe.time = e.time;
			newe.hit = (ActionObject.Hit)e.hit.Clone();
			newe.effect = (ActionObject.Effect)e.effect.Clone();
			newe.seID = e.seID;
			newe.actions = new List<OrderingActionTable.Executer>();
			foreach (var act in e.actions) {
				if (string.IsNullOrEmpty(act.name)) {
					continue;
				}
				OrderingActionTable.Executer new_action = new OrderingActionTable.Executer();
				new_action.name = act.name;
				OrderingAction orderingAction = oat[new_action.name];
				if (orderingAction == null)
				{
					continue;
				}
				string[] argsArray = new string[orderingAction.Args.Count];
				act.args.CopyTo(argsArray);
				new_action.args = new List<string>(argsArray);
				newe.actions.Add(new_action);
			}
			events.Add(newe);
		}
		// The runtime timers are not copied, so the copy keeps its own playback position.
		time = src.time;
	}

	/// <summary>
	/// Call once per frame. The previous value becomes old_timer, which UpdateAnime and
	/// GetCurrentEvents compare against.
	/// </summary>
	public void UpdateTime(float update_time) {
		old_timer = now_timer;
		now_timer = update_time;
	}

	public void UpdateAnime(Character owner) {
		if (string.IsNullOrEmpty(animeName))
			return;

		// Restarts the animation at now_timer on the first update or whenever time went backwards
		// after a loop wrap. For example, old 0.9 and now 0.1 replays from 0.1.
		if(old_timer < 0.0f || now_timer < old_timer) {
			owner.ActionPlayAnime(animeName, now_timer);
		}
	}

	/// <summary>
	/// Restarts the animation from the beginning, then moves its state to the requested time when
	/// that state exists.
	/// </summary>
	public void ResumeAnime(Character owner, float time) {
		owner.GetComponent<Animation>().Stop();
		owner.PlayAnime(animeName);
		AnimationState state = owner.GetComponent<Animation>()[animeName];
		if(state != null) {
			state.time = time;
		}
	}

	/// <summary>
	/// Advances by the 3D delta time scaled by baseSpeed. A looping action wraps once by
	/// subtracting time: with time 1.0, timer 0.95 and a 0.1 step, 1.05 becomes 0.05. A non-looping
	/// action keeps growing past time.
	/// </summary>
	public float GetAddDeltaTime(float timer, float baseSpeed) {
		float res = timer + Singleton<TimeManager>.I.DeltaTime3D * baseSpeed;
		if(isLoop)
		{
			if(res >= time)
			{
				res -= time;
			}
		}
		return res;
	}

	public List<Event> GetCurrentEvents()
	{
		return GetEvents(old_timer, now_timer);
	}

	/// <summary>
	/// Returns events in the half-open range (old_time, now_time]. When now_time is less than
	/// old_time, it returns events after old_time and then events up to now_time. For example, old
	/// 0.9 and now 0.05 picks up events at 0.95 and 0.02.
	/// </summary>
	public List<Event> GetEvents(float old_time, float now_time)
	{
		List<Event> ret = new List<Event>();
		if (old_time <= now_time)
		{
			foreach (Event e in events)
			{
				if (old_time < e.time && e.time <= now_time){
					ret.Add(e);
				}
			}
		}
		else
		{
			foreach (Event e in events)
			{
				if (old_time < e.time)
				{
					ret.Add(e);
				}
			}
			foreach (Event e in events)
			{
				if (e.time <= now_time)
				{
					ret.Add(e);
				}
			}
		}
		return ret;
	}
}
