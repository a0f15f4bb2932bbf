using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// One cell of a view entry: an observed expression over an entity, with optional labeling state.
/// </summary>
public sealed class FolioViewEntryValue : SyncDisposable
{
    private readonly IDynamoCore dynamoCore;
    private readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Synchronous gate for the label fields, which are replaced together as one unit.
    /// </summary>
    private readonly Lock gate = new();
    private IObservableExpression<IDynamoEntity, object?>? label;
    private IRuntimeFormulaNode? labelDisplay;
    private IDynamoEntity? labeled;
    private IFolioViewPerspective? labelingPerspective;
    private readonly IObservableExpression<IDynamoEntity, object?> observation;
    private readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    private IViewEntryValue value;

    public IViewEntryValue Value
    {
        get => this.value;
        // The parameter is named value, so the field must be reached through this.
        private set => this.value = value;
    }
}
