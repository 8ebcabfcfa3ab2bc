/*
 * Runs batches of operations and raises events around them. If IgnoreOperations is set, the batch
 * is only reported through OperationsIgnored. Otherwise OperationsExecuting fires first. Each
 * operation is then offered to the overridable ExecuteOperation, then to its own Execute, and a
 * warning is logged if both decline. OperationsExecuted fires last with the same args.
 */
using System;
using UnityEngine;

public class Operator : MonoBehaviour {
	public event EventHandler<OperationsExecutionEventArgs> OperationsExecuting;
	public event EventHandler<OperationsExecutionEventArgs> OperationsExecuted;
	public event EventHandler<OperationsExecutionEventArgs> OperationsIgnored;

	private bool _ignoreOperations = false;
	public bool IgnoreOperations {
		get { return _ignoreOperations; }
		set { _ignoreOperations = value; }
	}

	public void ExecuteOperations(params Operation[] operations) {
		var e = new OperationsExecutionEventArgs (operations);

		if (this.IgnoreOperations == true) {
			this.OnOperationsIgnored(e);
			return;
		}

		this.OnOperationsExecuting(e);

		foreach (var operation in operations) {
			var ret = this.ExecuteOperation(operation);

			if (ret == false) {
				// Only the not-implemented exception is caught. Any other exception from Execute
				// leaves the loop, and OperationsExecuted is not raised.
				try {
					operation.Execute(this);
					continue;
				} catch ( OperationExecuteNotImplementedException ) {
				}

				Debug.LogWarning(string.Format("Operation `{0}' not handled by the operator.", operation.GetType()), this);
			}
		}

		this.OnOperationsExecuted(e);
	}
	/// <summary>
	/// Subclasses return true to claim an operation, which keeps its own Execute from running.
	/// </summary>
	protected virtual bool ExecuteOperation(Operation operation) {
		return false;
	}

	protected virtual void OnOperationsExecuting(OperationsExecutionEventArgs e) {
		if (this.OperationsExecuting != null) {
			this.OperationsExecuting(this, e);
		}
	}
	
	protected virtual void OnOperationsExecuted(OperationsExecutionEventArgs e) {
		if (this.OperationsExecuted != null) {
			this.OperationsExecuted(this, e);
		}
	}

	protected virtual void OnOperationsIgnored(OperationsExecutionEventArgs e) {
		if (this.OperationsIgnored != null) {
			this.OperationsIgnored(this, e);
		}
	}
}
