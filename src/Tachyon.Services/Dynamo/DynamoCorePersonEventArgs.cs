/*
 * Event data naming one person, used when the person's away state or timing slice changes.
 */
namespace Tachyon.Services.Dynamo;

public class DynamoCorePersonEventArgs : EventArgs
{
    required public IDynamoPerson Person { get; init; }
}
