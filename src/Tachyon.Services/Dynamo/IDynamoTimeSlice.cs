namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a period within a person's timeline.
/// </summary>
/// <remarks><see cref="IDynamoTimeSlice"/> instances are identified by a unique <see cref="IDynamoEntity.Id"/>. An <see cref="Assignment"/> may be specified for a <see cref="IDynamoTimeSlice"/>.</remarks>
public partial interface IDynamoTimeSlice : global::Tachyon.Services.Dynamo.IDynamoEntity {
    /// <summary>
    /// Gets the person assignment.
    /// </summary>
    IDynamoAssignment Assignment { get; }
    /// <summary>
    /// Gets the date and time range of the time slice.
    /// </summary>
    global::Tachyon.Data.DateTimeOffsetRange Range { get; }
}
