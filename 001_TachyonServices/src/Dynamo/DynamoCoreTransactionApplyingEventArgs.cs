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
}
