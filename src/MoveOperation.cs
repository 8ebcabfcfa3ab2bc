/*
 * Operation carrying a direction and speed. PlayerOperator handles it directly instead of through
 * Execute.
 */
using UnityEngine;

public class MoveOperation : Operation {
	public Vector3 MoveDirection;
	public float MoveSpeed;
	
	public MoveOperation(float x, float y, float z, float speed) {
		this.MoveDirection = new Vector3(x, y, z);
		this.MoveSpeed = speed;
	}
	public MoveOperation() {
	}
}
