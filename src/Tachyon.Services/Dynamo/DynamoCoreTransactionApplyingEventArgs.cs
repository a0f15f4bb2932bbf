namespace Tachyon.Services.Dynamo;

/// <summary>
/// Event data raised while a core transaction is being applied, collecting enlistments before the
/// arguments are sealed.
/// </summary>
public class DynamoCoreTransactionApplyingEventArgs : DynamoCoreTransactionEventArgs {
    /// <summary>
    /// Each enlistment is a completion source that participants signal when their part of the apply
    /// step is done.
    /// </summary>
    readonly List<TaskCompletionSource> enlistments = new();
    /// <summary>
    /// Once set, the arguments are treated as closed to further enlistments.
    /// </summary>
    bool isSealed;

    /// <summary>
    /// Enlists in the transaction being applied: the core's apply completes once the returned
    /// source is signalled. Only handlers of the applying event can enlist.
    /// </summary>
    public TaskCompletionSource Enlist()
    {
        lock (enlistments)
        {
            if (isSealed)
                throw new InvalidOperationException("The transaction is already being applied; enlist while handling the applying event.");
            var enlistment = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            enlistments.Add(enlistment);
            return enlistment;
        }
    }

    /// <summary>
    /// Closes the arguments to enlistments, returning a task that completes when every enlistment
    /// has been signalled.
    /// </summary>
    internal Task Seal()
    {
        lock (enlistments)
        {
            isSealed = true;
            return Task.WhenAll(enlistments.Select(enlistment => enlistment.Task));
        }
    }
}
