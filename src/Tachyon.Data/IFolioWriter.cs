/*
 * Writes a WorkspaceSnapshot, as seen by one perspective person, to a caller-supplied stream.
 */
namespace Tachyon.Data;

public interface IFolioWriter
{
    ValueTask WriteAsync(
        WorkspaceSnapshot snapshot,
        Guid perspectivePersonId,
        Stream destination,
        CancellationToken cancellationToken = default);
}
