/*
 * Plays an ordered list of action objects as one timeline, where each action lasts for its own
 * time. A running timer is mapped to the current action by subtracting durations.
 * UpdateActionObject advances that timeline each frame, gathers the events due in the previous and
 * current action, and turns them into attack collisions, effects, sound effects and
 * ordering-action calls. Effects started this way go into a shared list, so they can be stopped by
 * id or destroyed together. currentActionObj carries state between frames, so callers must keep
 * the timer and store back what the update methods return.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ActionObjectTable : ScriptableObject
{
    [SerializeField]
    public bool isLookTarget;
    [SerializeField]
    public OrderingActionTable orderingActionTable;
    [SerializeField]
    public List<ActionObject> actionObjects = new List<ActionObject>();

    [HideInInspector]
    public ActionObject currentActionObj;

    private List<EffectController> effectControllerList = new List<EffectController>();
    private bool effectMode;
    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check. UpdateActionObject
    /// calls it in effect mode on every update while the timer is past the last action.
    /// </summary>
    public Action<Character> OnActionEnd = (Character c)=>{};
    
    public List<ActionObject> ActionObjects { 
        get { return actionObjects; }
        set { actionObjects = value; }
    }

    /// <summary>
    /// Sums every action's duration, e.g. 0.5 and 1.2 give 1.7; an empty list gives 0.
    /// </summary>
    public float GetActionTime()
    {
        float length = 0.0F;
        for (int i = 0; i < actionObjects.Count; ++i)
            length += actionObjects[i].time;

        return length;
    }

    /// <summary>
    /// Appends each action's ids in list order without removing duplicates; GetBulletPrefabIds
    /// below works the same way.
    /// </summary>
    public List<int> GetEffectIds()
    {
        List<int> ids = new List<int>();
        foreach (ActionObject ao in actionObjects) 
            ids.AddRange(ao.GetEffectIds(orderingActionTable));

        return ids;
    }

    public List<int> GetBulletPrefabIds()
    {
        List<int> ids = new List<int>();
        foreach (ActionObject ao in actionObjects) 
            ids.AddRange(ao.GetBulletPrefabIds(orderingActionTable));

        return ids;
    }

    /// <summary>
    /// This and the three similar methods below append to the caller's list without clearing it
    /// first.
    /// </summary>
    public void GetSeNameList(List<string> o_seNameList)
    {
        int eventCount = actionObjects.Count;
        for (int i = 0; i < eventCount; i++)
        {
            actionObjects[i].GetSeNameList(orderingActionTable, o_seNameList);
        }
    }

    public void GetBgmList(List<string> o_bgmNameList)
    {
        int eventCount = actionObjects.Count;
        for (int i = 0; i < eventCount; i++)
        {
            actionObjects[i].GetBgmNameList(orderingActionTable, o_bgmNameList);
        }
    }

    public void GetImagePathList(List<string> o_ImagePathList)
    {
        int eventCount = actionObjects.Count;
        for (int i = 0; i < eventCount; i++)
        {
            actionObjects[i].GetImagePathList(orderingActionTable, o_ImagePathList);
        }
    }

    public void GetCameraAnimationNameList(List<string> o_cameraAnimeNameList)
    {
        int eventCount = actionObjects.Count;
        for (int i = 0; i < eventCount; i++)
        {
            actionObjects[i].GetCameraAnimationNameList(orderingActionTable, o_cameraAnimeNameList);
        }
    }


	/// <summary>
	/// The id is a position in actionObjects; an id at or past the end returns null.
	/// </summary>
	public ActionObject GetActionObject(int id)
    {
        if (id < actionObjects.Count) return actionObjects[id];
        return null;
    }

    /// <summary>
    /// Subtracts each action's duration until the time falls inside one, and returns the time
    /// relative to that action's start. With durations 1.0 and 2.0 and time 2.5: 2.5 is at least
    /// 1.0, so time becomes 1.5; 1.5 is below 2.0, so the second action is chosen and 1.5 is
    /// returned. A time exactly on a boundary belongs to the next action. Past the end,
    /// currentAction stays null and the overshoot beyond the total is returned.
    /// </summary>
    public float GetCurrentAction(float time, out ActionObject currentAction)
    {
        currentAction = null;
        foreach (ActionObject action in actionObjects)
        {
            if (time < action.time)
            {
                currentAction = action;
                break;
            }
            time -= action.time;
        }

        return time;
    }

    /// <summary>
    /// Builds a new list of new ActionObject instances so the copy shares none with src. Tracked
    /// effects and currentActionObj are not copied.
    /// </summary>
    public void CopyFrom(ActionObjectTable src)
    {
        actionObjects = new List<ActionObject>();
        orderingActionTable = src.orderingActionTable;
        isLookTarget = src.isLookTarget;
        foreach (ActionObject action in src.actionObjects)
        {
            ActionObject dst = new ActionObject();
            dst.CopyFrom(orderingActionTable, action);
            actionObjects.Add(dst);
        }
    }
    
    public ActionObject AddDataList(string name)
    {
        ActionObject obj = new ActionObject();
        obj.m_name = name;
        actionObjects.Add(obj);
        return obj;
    }

    /// <summary>
    /// Ordering actions that ForceExecActionObject runs even when isAbsolutePlay is false.
    /// </summary>
    protected static string[] forceExecFunctions = new []{
            "PlayEffectAction",
            "StopEffectAction",
            "CreateBarrier",
            "CreateSatelliteBulletSnake",
            "SetEnableExecAction",
            "Visible"
        };

	/// <summary>
	/// Jumps ahead to the timer and runs the ordering actions due from that point. Actions that end
	/// at or before the timer are skipped. The action that contains the timer gives its events from
	/// that offset to its end, and later actions give theirs from 0. With durations 1 and 2 and
	/// timer 1.5, the first action is skipped, the timer becomes 0.5, and the second action gives
	/// events from 0.5 to 2.
	/// </summary>
	public void ForceExecActionObject(Character owner, ActionSkillTable.Data skill, float timer, bool isAbsolutePlay)
    {
        List<ActionObject.Event> events = new List<ActionObject.Event>();
        foreach (ActionObject action in actionObjects)
        {
            float start = timer;
            if (0.0F < timer )
            {
                bool isInactionObject = false;
                if(timer >= action.time)
                {
                    isInactionObject = true;
                }
                timer -= action.time;
                // Clamped so that every action after the one that contains the timer gives events
                // from its own start.
                if (0.0F > timer ) timer = 0.0F;
                if (isInactionObject )
                {
                    continue;
                }
            }
            events.AddRange(action.GetEvents(start, action.time));
        }

        foreach (ActionObject.Event e in events) 
        {
            foreach (OrderingActionTable.Executer te in e.actions) 
            {
                OrderingAction oa = orderingActionTable.GetAction(te.name);
                if( oa == null) continue;
                // Without absolute play, an action runs only if its name is in forceExecFunctions
                // or in the owner's own list.
                if (!isAbsolutePlay)
                {
                    var index = Array.FindIndex(forceExecFunctions, o => o == oa.name);
                    if (-1 == index)
                    {
                        var functionList = owner.ForceExecActionObjectName();
                        if (null == functionList || Array.FindIndex(functionList, o => o == oa.name) == -1)
                        {
                            continue;
                        }
                    }
                }

                
                oa.OnExec(owner.gameObject, te.args.ToArray());
            }
        }
    }

	public float UpdateActionObject(Character owner, ActionSkillTable.Data skill, float timer, bool isOutGameEffect = false, Action<string> onChangeCurrentAction = null)
    {
        ActionObject currentAction = null;
        // Kept so that, when the timer crosses into another action, the events the previous action
        // has not yet given can still be handled this frame.
        ActionObject lastAction = currentActionObj;
        float dt = GetCurrentAction(timer, out currentAction);
        float actionSpd = 1.0F;

        List<ActionObject.Event> events = new List<ActionObject.Event>();

        if (currentActionObj != currentAction)
        {
            currentActionObj = currentAction;
            if (null != lastAction)
            {
                // Passes the previous action its full duration plus the offset into the next
                // action before collecting its current events. Events near the end of that action
                // are then handled in the same frame as the switch.
                lastAction.UpdateTime(lastAction.time + dt);
                events.AddRange(lastAction.GetCurrentEvents());
                // The callback gets an empty string when the timeline has run past its last
                // action.
                var changedAnimeName = (currentActionObj != null) ? currentActionObj.animeName : String.Empty;
                Util.SafeInvoke(onChangeCurrentAction, changedAnimeName);
            }
        }

        // A null current action means the timer is past the end. The timer still advances by the
        // owner's 3D delta, so this branch repeats on every later call.
        if (null == currentActionObj )
        {
            if (!EffectMode)
            {
                owner.ActingAction = Character.ActingActionMode.None;
            }
            else 
            {
                OnActionEnd(owner);
            } 
            timer += owner.DeltaTime3D;
        }
        else
        {
            currentActionObj.UpdateTime(dt);
            if (!EffectMode)
            {
                currentActionObj.UpdateAnime(owner);
            }
            events.AddRange(currentActionObj.GetCurrentEvents());
            // The attack speed rate applies only to speed-up attack or enable motions that are not
            // excluded. The owner's time scale then multiplies it when the scale is not about 1.
            if (owner.IsSpeedUpAttackMotion(currentActionObj.animeName) || owner.IsSpeedUpEnableMotion(currentActionObj.animeName))
            {
                if (!owner.IsNotSpeedUpAttackAnimation(currentActionObj.animeName))
                {
                    actionSpd = owner.AttackSpeedRate;
                }
            }

            if (!Mathf.Approximately(owner.DeltaTime3DScale, 1.0f))
            {
                actionSpd *= owner.DeltaTime3DScale;
            }

            // timer minus dt is the current action's start, so the new timer becomes that start
            // plus addTime. Start 1.0, timer 1.5, dt 0.5 and addTime 0.6 give 1.6.
            float addTime = currentActionObj.GetAddDeltaTime(dt, actionSpd);
            timer += addTime - dt;
        }

        // A negative skipTime means no skip yet. Once the owner reports a skip after an event,
        // later events whose time is greater are dropped, while events at the same time still run.
        float skipTime = -1.0F;
        if (0 < events.Count)
        {
            foreach (ActionObject.Event e in events)
            {
                if (0.0F <= skipTime && skipTime < e.time ) break;

                if (!string.IsNullOrEmpty(e.hit.type))
                {
                    AttackCollision ac = null;
                    // A collision is made only when the event has a hit type and the owner allows
                    // one for this skill.
                    if (owner.IsEnableCreateAttackBoxCollision(skill, e.hit))
                    {
                        ac = AttackCollision.CreateAttackBoxCollision(owner, owner.currentAttack, e.hit);
                    }

                    if (ac != null)
                    {
                        if (owner.IsRolling())
                        {
                            // While rolling, damage is ignored by default. A player whose card
                            // extension sets a non-zero rollingAttack deals damage again.
                            ac.isForcedCutSpAdd = true;
                            ac.attack.IsIgnoreDamage = true;

                            Player player = owner as Player;
                            if (null != player && player.unit.Card.extendData != null)
                            {
                                ac.attack.IsIgnoreDamage = 0 == player.unit.Card.extendData.action.rollingAttack;
                            }
                        }
                        if (null != skill)
                        {
                            ac.attack.IsSurehit = skill.isCertainlyHit;
                            ac.attack.IsHitRolling = skill.isHitRolling;
                            ac.skillId = skill.skillId;
                        }

                        if (!Mathf.Approximately(owner.DeltaTime3DScale, 1.0f))
                        {
                            // Lifetime is divided by the time scale, e.g. 0.4 at scale 0.5 becomes
                            // 0.8, so the collision's length matches the scaled action.
                            ac.lifeTime = ac.lifeTime * 1.0f / owner.DeltaTime3DScale;
                        }
                    }
                }

                // An id of 0 or more marks an effect event. onoff true starts the effect and false
                // stops it.
                if (e.effect.id >= 0)
                {
					if (e.effect.onoff && e.HasExecutiveEffect())
                    {

                        // Effects play in game only when the InGameManager exists and the owner is
                        // not in low multi mode, or whenever isOutGameEffect is set.
                        if ((Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.IsLowMultiMode(owner)) || isOutGameEffect)
                        {
                            EffectController effect = owner.PlayEffect(e.effect.id, e.effect.parent, e.effect.offset);
                            if (effect != null)
                            {
                                effect.isDependPosition = e.effect.isDependPosition;
                                effect.isDependRotation = e.effect.isDependRotation;
                                effect.isDependScale = e.effect.isDependScale;
                                effect.LocalPosition = e.effect.offset;
                                effect.LocalRotation = Quaternion.Euler(e.effect.rotate);
                                effect.LocalScale = e.effect.scale;
                                // When the owner speeds up action effects, the effect's play speed
                                // follows the action speed.
                                if (owner.IsSpeedUpActionEffect() && effect.PlaySpeed != actionSpd)
                                {
                                    effect.SetPlaySpeed(actionSpd);
                                }
                                effect.PlayDefault();
                                // Tracked so a later stop event or DestroyAllEffects can reach
                                // this controller.
                                AddActionEffectController(effect);
                            }
                        }
                    }
                    else 
                    {
                        // A controller tracked by this table is stopped first. Otherwise the owner
                        // stops the effect by its id.
                        var ec = GetActionEffectController(e.effect.id);
                        if (null != ec)
                        {
                            owner.StopEffect(ec);
                        }
                        else {
                            owner.StopEffect(e.effect.id);
                        }
                    }
                }

                // An empty id or "-1" means no sound. Ghosts stay silent unless they are
                // friendship ghosts. The owner's own split sound effect is tried first, and
                // SoundManager plays it if that fails.
                if (!string.IsNullOrEmpty(e.seID) && e.seID != "-1")
                {
                    if (!owner.IsGhost || owner.IsFriendshipGhost)
                    {
                        if (!owner.PlaySplitSE(e.seID))
                        {
                            Singleton<SoundManager>.I.PlaySplitSE(e.seID, false, 0.0f, false, false, -1.0f);
                        }
                    }
                }

                // Runs each event's ordering actions, whether or not the event had a hit, an
                // effect or a sound, under the owner's IsEnableExecAction setting.
                orderingActionTable.OnExec(e.actions, owner.gameObject, owner.IsEnableExecAction);

                // Set after the event's work is done, so the event that starts the skip still runs
                // in full.
                if (skipTime < 0.0F && owner.IsSkipCurrentAction )
                    skipTime = e.time;

            }
        }

        return timer;
    }

    /// <summary>
    /// The list only grows until DestroyAllEffects clears it.
    /// </summary>
    public void AddActionEffectController(EffectController ec)
    {
        effectControllerList.Add(ec);
    }


    /// <summary>
    /// Returns the first tracked controller with that Id, or null if there is none.
    /// </summary>
    public EffectController GetActionEffectController(int effectId)
    {
        return effectControllerList.Find((EffectController e) =>
                {
                    return e.Id == effectId;
                });
    }


    /// <summary>
    /// Searches backwards from the last action, event and executer. For each executer, the names
    /// are tried in array order, and the first one FindFunctionArgs accepts returns the filled
    /// list. If nothing matches, the list as the search left it is returned; it starts empty.
    /// </summary>
    public List<object> FindLastFunctionArgs(string[] functionName)
    {
        List<object> result = new List<object>(10);
        foreach (var aObj in Enumerable.Reverse(actionObjects))
        {
            foreach (var evt in Enumerable.Reverse(aObj.events))
            {
                foreach (var action in Enumerable.Reverse(evt.actions))
                {
                    // Executers whose names have no ordering action are skipped.
                    var oa = orderingActionTable[action.name];
                    if ( null == oa )
                    {
                        continue;
                    }
                    for (int i = 0; i < functionName.Length; i++)
                    {
                        if (oa.FindFunctionArgs(functionName[i], action.args.ToArray(), ref result))
                        {
                            return result;
                        }
                    }
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Unlike FindLastFunctionArgs, this walks forward and keeps every executer that resolves to an
    /// ordering action.
    /// </summary>
    public List<PlayerStateAction.ForceExecData> GetAllExecData()
    {
        List<PlayerStateAction.ForceExecData> result = new List<PlayerStateAction.ForceExecData>(10);
        foreach (var aObj in actionObjects)
        {
            foreach (var evt in aObj.events)
            {
                foreach (var action in evt.actions)
                {
                    var oa = orderingActionTable[action.name];
                    if (null == oa)
                    {
                        continue;
                    }

                    result.Add(new PlayerStateAction.ForceExecData(action, oa));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Runs one executer on target. A name with no ordering action does nothing.
    /// </summary>
    public void ForceExecAction(OrderingActionTable.Executer e,GameObject target)
    {
        var oa = orderingActionTable[e.name];
        if (oa == null)
        {
            return ;
        }
        oa.OnExec(target, e.args.ToArray());
    }

    public void ResumeActionObject(Character owner, ActionSkillTable.Data skill, float timer)
    {

        // Moves currentActionObj to the timer without handling events, then resumes its animation,
        // passing the whole timer rather than the offset into the action.
        SkipCurrentActionObject(timer);

        if (null == currentActionObj)
            return;

        currentActionObj.ResumeAnime(owner, timer);
    }

    /// <summary>
    /// Only moves the current action. No times are updated and no events are gathered, so events
    /// between the old and new position never fire.
    /// </summary>
    public void SkipCurrentActionObject(float timer)
    {
        ActionObject currentAction = null;
        GetCurrentAction(timer, out currentAction);
        if (currentActionObj != currentAction)
        {
            currentActionObj = currentAction;
        }
    }


    /// <summary>
    /// With no owner, EffectManager destroys the controllers; otherwise the owner stops them. When
    /// EffectManager is not valid, nothing is stopped but the list is still cleared.
    /// </summary>
    public void DestroyAllEffects(Character owner)
    {
        if (Singleton<EffectManager>.IsValid())
        {
            foreach (EffectController ec in effectControllerList)
            {
                if (null == ec) continue;

                if (null == owner)
                {
                    Singleton<EffectManager>.I.Destroy(ec, true);
                }
                else
                {
                    owner.StopEffect(ec);
                }
            }
        }
        effectControllerList.Clear();
    }

    public bool EffectMode { get { return effectMode; } set { effectMode = value; } }

    /// <summary>
    /// A lighter update for a bare Transform: no animation, speed fixed at 1, no hits, no ordering
    /// actions, and stop events are ignored. The timer is updated through ref only while an action
    /// is current, so past the end the caller must advance it.
    /// </summary>
    public void UpdateEffectAndSE(Transform owner, ref float timer)
    {
        if (null == owner)
        {
            return;
        }

        ActionObject currentAction = null;
        ActionObject lastAction = currentActionObj;
        float dt = GetCurrentAction(timer, out currentAction);
        float actionSpd = 1.0F;

        List<ActionObject.Event> events = new List<ActionObject.Event>();

        if (currentActionObj != currentAction)
        {
            currentActionObj = currentAction;
            if (null != lastAction)
            {
                lastAction.UpdateTime(lastAction.time + dt);
                events.AddRange(lastAction.GetCurrentEvents());
            }
        }

        if (null != currentActionObj)
        {
            currentActionObj.UpdateTime(dt);
            events.AddRange(currentActionObj.GetCurrentEvents());
            float addTime = currentActionObj.GetAddDeltaTime(dt, actionSpd);
            timer += addTime - dt;
            if (0 < events.Count)
            {
                foreach (ActionObject.Event e in events)
                {
                    if (e.effect.id >= 0 && e.effect.onoff)
                    {
                        if (Singleton<EffectManager>.IsValid())
                        {
                            // The effect is parented to the named child when one is found, and
                            // otherwise to owner.
                            var parentChaild = (string.IsNullOrEmpty(e.effect.parent)) ? null : owner.FindChild(e.effect.parent);
                            EffectController newEffect = Singleton<EffectManager>.I.Create(e.effect.id, (null != parentChaild) ? parentChaild : owner);
                            if (null != newEffect)
                            {
                                newEffect.Parent = (null != parentChaild) ? parentChaild : owner;
                                newEffect.isDependPosition = e.effect.isDependPosition;
                                newEffect.isDependRotation = e.effect.isDependRotation;
                                newEffect.isDependScale = e.effect.isDependScale;
                                newEffect.LocalPosition = e.effect.offset;
                                newEffect.LocalRotation = Quaternion.Euler(e.effect.rotate);
                                newEffect.LocalScale = e.effect.scale;
                                newEffect.PlayDefault();
                                AddActionEffectController(newEffect);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(e.seID) && e.seID != "-1")
                    {
                        // Unlike UpdateActionObject, there is no ghost check and no owner-specific
                        // sound; SoundManager plays it directly.
                        Singleton<SoundManager>.I.PlaySplitSE(e.seID, false, 0.0f, false, false, -1.0f);
                    }
                }
            }
        }
    }
}
