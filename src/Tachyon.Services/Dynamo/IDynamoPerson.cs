namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a real-world individual tracked within the Dynamo data model.
/// </summary>
/// <remarks><see cref="IDynamoPerson"/> instances are identified by a unique <see cref="IDynamoEntity.Id"/>. Each individual has a professional name and an optional personal name. People exist within the data model for the duration of their <see cref="IDynamoTimeSlice"/>, and they may become away for a period of <see cref="Away"/> while still within their <see cref="IDynamoTimeSlice"/>. This <see cref="Away"/> gets recorded with an absenteeism <a href="__sq__txmd://localhost/formulas/type_reference.md__doubleQuote__#status__doubleQuote__">status</a>.</remarks>
public partial interface IDynamoPerson : global::Tachyon.Services.Dynamo.IDynamoEntity {
    /// <summary>
    /// Gets the away.
    /// </summary>
    global::Tachyon.Data.PersonAway Away { get; }
    /// <summary>
    /// Gets the current time slice, if any.
    /// </summary>
    IDynamoTimeSlice TimedSlice { get; }
}
