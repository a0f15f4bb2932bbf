/*
 * All five settings are optional init-only values that stay null unless they are set in an
 * initializer.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Editors;

public class TimeframeEditorOptions
{
    public PersonAway? Away { get; init; }

    public Guid? PersonId { get; init; }

    public DateTimeOffsetRange? Range { get; init; }

    public DateTimeOffset? Since { get; init; }

    public Guid? TimeSliceId { get; init; }
}
