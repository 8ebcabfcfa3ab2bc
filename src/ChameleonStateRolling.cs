/*
 * Rolling state (ID 20) for the monster. While the current action object loops, a forward raycast
 * against stage geometry ends the loop on contact. StopRolling ends the loop from outside and
 * moves Timer to the action's end time.
 */
using UnityEngine;

/// <summary>
/// カメレオンの、回転状態。
/// </summary>
public class ChameleonStateRolling : CharacterStateAction
{
	public ChameleonStateRolling(Monster_0005 p) : base(p) { }
	public override int GetID() { return 20; }
	
	public void StopRolling() {
		if (actionObjectTable == null) {
			return;
		}
		if (actionObjectTable.currentActionObj == null) {
			return;
		}
		actionObjectTable.currentActionObj.isLoop = false;
		// Timer is moved to the action object's end time, which is skipped when there is no action
		// table or no current object.
		Timer = GetCurrentActionObjectEndTime();
	}

	public override IState Update()
	{
		if (actionObjectTable == null) {
			return base.Update ();
		}
		if (actionObjectTable.currentActionObj == null) {
			return base.Update ();
		}
		if (actionObjectTable.currentActionObj.isLoop == true) {
			Ray ray = new Ray(owner.myTransform.position, owner.myTransform.forward);

			RaycastHit hit = new RaycastHit();

			// The four named layers are OR-ed into a single mask. The ray reaches only 1 unit
			// ahead, so the loop stops just before the roll meets a wall or object.
			LayerMask layer = 1 << LayerMask.NameToLayer("Stage") | 1 << LayerMask.NameToLayer("StageCharaHit") | 1 << LayerMask.NameToLayer("StageObject") | 1 << LayerMask.NameToLayer("BreakableStageObject");
			if (Physics.Raycast(ray, out hit, 1f, layer) == true) {
				actionObjectTable.currentActionObj.isLoop = false;
			}
		}

		return base.Update();
	}
}
