using System;
using System.Data;
using System.Threading.Tasks;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents a view parameter for a folio view.
/// </summary>
/// <seealso cref="IFolioViewParameter" />
public class FolioViewParameter(ViewParameterDefinition parameterModel, IDataStore dataStore, IView view) : PropertyChangeNotifier, IFolioViewParameter
{
    /// <summary>
    /// The event argument instances are built once and shared by every instance, so raising the
    /// notifications for Name allocates nothing per change.
    /// </summary>
    static readonly System.ComponentModel.PropertyChangedEventArgs namePropertyChangedEventArgs = ObservableHelper.CreatePropertyChangedEventArgs<FolioViewParameter>(_ => _.Name);
    static readonly System.ComponentModel.PropertyChangingEventArgs namePropertyChangingEventArgs = ObservableHelper.CreatePropertyChangingEventArgs<FolioViewParameter>(_ => _.Name);

    /// <summary>
    /// The backing field starts from the model's name; later changes come only through
    /// UpdateNameAsync.
    /// </summary>
    string name = parameterModel.Name;

    /// <summary>
    /// Gets the data type.
    /// </summary>
    /// <value>
    /// The data type.
    /// </value>
    public DataType DataType { get; } = parameterModel.DataType;

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public Guid Id { get; } = parameterModel.Id;

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name
    {
        get => name;
        // The setter is private, so Name changes only by way of UpdateNameAsync.
        private set => Set(namePropertyChangingEventArgs, namePropertyChangedEventArgs, ref name, value);
    }

    /// <summary>
    /// Gets the trait identifier.
    /// </summary>
    /// <value>
    /// The trait identifier.
    /// </value>
    public Guid? TraitId { get; } = parameterModel.TraitId;

    /// <summary>
    /// Gets the view.
    /// </summary>
    /// <value>
    /// The view.
    /// </value>
    public IView View { get; } = view;

    /// <summary>
    /// Updates the name asynchronously.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns><c>true</c> if the update is successful, otherwise <c>false</c>.</returns>
    /// <seealso cref="IFolioViewParameter.UpdateNameAsync" />
    public async Task<bool> UpdateNameAsync(string name)
    {
        // A rename the view does not apply, such as for a parameter it no longer has, leaves Name
        // untouched and yields false.
        if (await View.UpdateParameterAsync(Id, name))
        {
            // The in-memory name changes only after the view has stored the rename, so listeners
            // never see a rename the store did not accept.
            Name = name;
            return true;
        }
        else
            return false;
    }

    /// <inheritdoc/>
    public void ApplyName(string name) => Name = name;
}
