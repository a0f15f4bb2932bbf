/*
 * Immutable holder pairing a transaction boundary with a TaskCompletionSource, exposed as
 * Enlistment, so whoever receives the marker can await the Task that another holder completes.
 */
using System.Threading.Tasks;

namespace Tachyon.Data.Sqlite;

internal class DynamoCoreTransactionMarker {
	readonly DynamoCoreTransactionBoundary boundary;
	readonly TaskCompletionSource taskCompletionSource;

	public DynamoCoreTransactionMarker(DynamoCoreTransactionBoundary boundary, TaskCompletionSource taskCompletionSource) {
		this.boundary = boundary;
		this.taskCompletionSource = taskCompletionSource;
	}

	public DynamoCoreTransactionBoundary Boundary => boundary;
	public TaskCompletionSource Enlistment => taskCompletionSource;
}
