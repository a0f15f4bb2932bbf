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
        /// <summary>
        /// Only True and False are listed as built-in values.
        /// </summary>
        static readonly IReadOnlyList<BuiltInType> builtInTypes = new[]
        {
            BuiltInType.True,
            BuiltInType.False
        };
        readonly EntryValueBinderCache binders = new();
        readonly IClientSession clientSession;
        bool isDisposed;
        readonly List<(IEntityScope Scope, IViewPerspectivePager Pager)> pagers = new();
        int version;

        public IViewEditor Editor { get; }

        public IEnumerable<TraitEntityScope> ListScopes => pagers.Select(t => t.Scope).OfType<TraitEntityScope>();

        public IReadOnlyList<IViewEditorParameter> Parameters => Editor.Parameters;

        public int Version { get; private set; }

        /// <summary>
        /// Creates a pager for each supported scope type, skipping other types, then loads the
        /// first page of each at once. With no supported scopes it completes immediately.
        /// </summary>
        public Task InitializeAsync()
        {
            var dataAccess = clientSession.GetViewEditSessionDataAccess();
            foreach (var scope in Editor.Scopes)
            {
                switch (scope)
                {
                    case EntityScope entityScope:
                        pagers.Add((entityScope, new ViewPerspectivePager<EntityPerspective>(dataAccess, entityScope.EntityIri, null, ListSortDescription.None, ListFilter.None)));
                        break;
                    case ParameterScope parameterScope:
                        pagers.Add((parameterScope, new QueriedParameterViewPerspectivePager(dataAccess, parameterScope.Query, parameterScope.ParameterPath, ListSortDescription.None, ListFilter.None)));
                        break;
                    case TraitEntityScope traitScope:
                        pagers.Add((traitScope, new ViewPerspectivePager<TraitPerspective>(dataAccess, traitScope.TraitIri, null, ListSortDescription.None, ListFilter.None)));
                        break;
                }
            }
            var tasks = pagers.Select(x => x.Pager.ObtainPageAsync(0, null).AsTask()).ToArray();
            return tasks.Length > 0 ? Task.WhenAll(tasks) : Task.CompletedTask;
        }
    }
}
