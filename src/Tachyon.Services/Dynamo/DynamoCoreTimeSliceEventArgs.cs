/*
 * Event data naming one time slice whose assignment or range changed.
 */
namespace Tachyon.Services.Dynamo;

public class DynamoCoreTimeSliceEventArgs : EventArgs
{
    required public IDynamoTimeSlice TimeSlice { get; init; }
}
