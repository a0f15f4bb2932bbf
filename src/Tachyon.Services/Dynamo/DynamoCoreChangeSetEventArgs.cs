/*
 * Event data carrying one change set, as raised by the core's ChangeSetApplied.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

public class DynamoCoreChangeSetEventArgs : EventArgs
{
    required public IDynamoChangeSet ChangeSet { get; init; }
}
