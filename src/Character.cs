using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
	[System.NonSerialized]
	public Transform myTransform;

	public Vector3 MoveDirection;
	public float MoveSpeed;
	public Vector3 TargetPosition;
	public Quaternion TargetRotate = Quaternion.identity;

	/// <summary>
	/// Degrees a second the character turns towards TargetRotate, moving or not.
	/// </summary>
	public float RotateSpeed = 720f;

	public List<PassiveSkill> PassiveSkills = new List<PassiveSkill>();

	private bool m_IsMoving;

	public bool IsMoving
	{
		get { return m_IsMoving; }
	}

	protected virtual void Awake()
	{
		myTransform = transform;
	}

	/// <summary>
	/// Starts moving to TargetPosition at MoveSpeed a second, turning to TargetRotate.
	/// </summary>
	public virtual void Move()
	{
		m_IsMoving = true;
	}

	protected virtual void Update()
	{
		myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, TargetRotate, RotateSpeed * Time.deltaTime);
		if (!m_IsMoving) {
			return;
		}
		myTransform.position = Vector3.MoveTowards(myTransform.position, TargetPosition, MoveSpeed * Time.deltaTime);
		if (myTransform.position == TargetPosition) {
			m_IsMoving = false;
		}
	}

	public virtual PassiveSkill GetPassiveSkill(Refer.PassiveSkillCategory category)
	{
		return null;
	}
}
