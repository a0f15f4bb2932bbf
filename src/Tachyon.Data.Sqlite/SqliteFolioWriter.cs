using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Writes <see cref="WorkspaceSnapshot"/> instances to SQLite-format Tachyon workspaces.
    /// </summary>
    public class SqliteFolioWriter : IFolioWriter
    {
        /// <inheritdoc/>
        public async ValueTask WriteAsync(WorkspaceSnapshot snapshot, Guid perspectivePersonId, Stream destination,
            CancellationToken cancellationToken = default) =>
            await SqliteFolios.WriteAsync(snapshot, perspectivePersonId, destination, cancellationToken).ConfigureAwait(false);
    }
}
