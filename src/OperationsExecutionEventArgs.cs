/*
 * Event payload holding the batch of operations from one ExecuteOperations call.
 */
using System;
using UnityEngine;

public class OperationsExecutionEventArgs : EventArgs {
	public OperationsExecutionEventArgs(params Operation[] operations) {
		this.Operations = operations;
	}
	
	public Operation[] Operations { get; private set; }
}
