/*
 * Event data carrying a set of time slices, raised together on the core's timing tick.
 */
namespace Tachyon.Services.Dynamo;

public class DynamoCoreTimeSlicesEventArgs : EventArgs
{
    required public IEnumerable<IDynamoTimeSlice> TimeSlices { get; init; }
}
