/*
 * Immutable record holding a value with its baseline and current values. Equality compares all
 * three.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Editors;

public sealed record StagedTraitValue
{
    public object? Value { get; init; }

    public object? Baseline { get; init; }

    public object? Current { get; init; }
}
