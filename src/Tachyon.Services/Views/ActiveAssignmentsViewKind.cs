namespace Tachyon.Services.Views;

using Tachyon.Data;

/// <summary>
/// Represents the kind of view that lists active assignments.
/// </summary>
public sealed record ActiveAssignmentsViewKind;
