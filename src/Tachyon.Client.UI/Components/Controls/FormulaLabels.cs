using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls
{
    /// <summary>
    /// Gives names for entities, parameters and built-in values to the formula text. Pagers are
    /// loaded per editor scope.
    /// </summary>
    public sealed class FormulaLabels :
        PropertyChangeNotifier,
        IDisposable,
        IFormulaTextNames
    {
        readonly EntryValueBinderCache binders = new();
        readonly IClientSession clientSession;
        bool isDisposed;
        readonly List<(IEntityScope Scope, IViewPerspectivePager Pager)> pagers = new();
        int version;

        /// <summary>
        /// Labels for the formulas of a view editor, or, without one, for formulas without parameters.
        /// </summary>
        public FormulaLabels(IClientSession clientSession, IViewEditor? editor = null)
        {
            this.clientSession = clientSession;
            Editor = editor;
        }

        public IViewEditor? Editor { get; }

        public IEnumerable<TraitEntityScope> ListScopes => pagers.Select(t => t.Scope).OfType<TraitEntityScope>();

        public IReadOnlyList<IViewEditorParameter> Parameters => Editor?.Parameters ?? (IReadOnlyList<IViewEditorParameter>)[];

        public int Version { get => version; private set => SetBackedProperty(ref version, value); }

        public void Dispose()
        {
            isDisposed = true;
            foreach (var (_, pager) in pagers)
                pager.Dispose();
            pagers.Clear();
            binders.Dispose();
        }

        /// <summary>
        /// Parameters are named by the editor; an entity type's names are the first column of its
        /// entities.
        /// </summary>
        public IReadOnlyList<FormulaTextName> GetNames(BuiltInType? builtInType) => builtInType is null
            ? [.. Parameters.Where(parameter => !parameter.IsDeleted && parameter.Name is not null).Select(parameter => new FormulaTextName { Id = parameter.Id, Name = parameter.Name! })]
            : [.. pagers.Where(t => t.Scope is BuiltInEntityScope scope && scope.BuiltInType == builtInType).SelectMany(t => t.Pager.Entries).Select(entry => new FormulaTextName { Id = entry.EntityId, Name = binders.Get(entry, entry.Values.Keys.FirstOrDefault()).TextValue })];

        /// <summary>
        /// Opens a selection pager for each entity type a formula names, then counts their entries
        /// as the version, so bound labels refresh when entries arrive.
        /// </summary>
        public async Task InitializeAsync()
        {
            foreach (var builtInType in new[] { BuiltInType.Person, BuiltInType.WorkItem, BuiltInType.Trait })
            {
                var scope = new BuiltInEntityScope(builtInType);
                var pager = await clientSession.OpenViewPerspectivePagerForSelectionAsync(scope);
                if (isDisposed)
                {
                    pager.Dispose();
                    return;
                }
                pagers.Add((scope, pager));
                pager.ObserveEntries(_ => Version = pagers.Sum(t => t.Pager.Entries.Count));
            }
        }
    }
}
