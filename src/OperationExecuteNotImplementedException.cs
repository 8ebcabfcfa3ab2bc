/*
 * Thrown by the default Operation.Execute so that Operator can detect an operation nobody handled.
 */
using System;

public class OperationExecuteNotImplementedException : Exception {
	public OperationExecuteNotImplementedException() {
	}
}
