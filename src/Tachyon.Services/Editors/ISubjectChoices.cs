using System.Collections.ObjectModel;
using Tachyon.Services.Views;

namespace Tachyon.Services.Editors;

/// <summary>
/// Defines views of assignment and work item entities of type <see cref="IDynamoAssignment"/> and <see cref="IDynamoWorkItem"/> for use as choices in an editor.
/// </summary>
public interface ISubjectChoices {
    /// <summary>
    /// Gets the collection of assignment choices as view entries.
    /// </summary>
    ReadOnlyObservableCollection<IViewEntry> AssignmentChoices { get; }
    /// <summary>
    /// Gets the collection of work items choices as view entries.
    /// </summary>
    ReadOnlyObservableCollection<IViewEntry> WorkItemChoices { get; }
}
