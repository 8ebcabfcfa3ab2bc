/*
 * Base for operator commands. The default Execute throws, which Operator catches as the unhandled
 * case.
 */
using UnityEngine;

public abstract class Operation {
	protected Operation() {
	}
	
	public virtual void Execute(Operator opr) {
		throw new OperationExecuteNotImplementedException();
	}
}
