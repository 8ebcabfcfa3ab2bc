/*
 * Operator for a Player that handles MoveOperation itself by setting the player's move fields and
 * starting a move. Other operations fall back to their own Execute.
 */
using UnityEngine;

public class PlayerOperator : Operator {
	public Player Owner;
	
	private void Start() {
		this.Owner = base.GetComponent<Player>();
	}

	private void Update() {
	}

	protected override bool ExecuteOperation(Operation operation) {
		if (operation is MoveOperation) {
			this.Move((MoveOperation)operation);
			return true;
		}
		
		return false;
	}
	private void Move(MoveOperation operation) {
		this.Owner.MoveDirection = operation.MoveDirection;
		this.Owner.MoveSpeed = operation.MoveSpeed;
		// The target lies one step of direction times speed ahead; e.g. direction (1,0,0) with
		// speed 2 puts it 2 units along x.
		this.Owner.TargetPosition = this.Owner.myTransform.position + this.Owner.MoveDirection * this.Owner.MoveSpeed;
		this.Owner.TargetRotate = Util.LookRotation(operation.MoveDirection);
		this.Owner.Move();
	}
}
