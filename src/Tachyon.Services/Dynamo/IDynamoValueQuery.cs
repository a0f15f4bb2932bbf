namespace Tachyon.Services.Dynamo;

/// <summary>
/// Represents a query for Dynamo values.
/// </summary>
public partial interface IDynamoValueQuery : global::System.IDisposable, global::Epiforge.Extensions.Components.IDisposalStatus, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging {
    /// <summary>
    /// Gets the value retrieved by the query.
    /// </summary>
    object Value { get; }
}
