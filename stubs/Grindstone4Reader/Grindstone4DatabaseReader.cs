// Stands in for the maker's reader of Grindstone 4 database files, which no registry here serves: it reads a file
// holding a Grindstone4Database snapshot written as MessagePack with KeyedObjectResolver.Options, and refuses anything
// else. It knows nothing of protected files, so it never reports one.
using MessagePack;
using Tachyon.Data;

namespace Grindstone4Reader;

/// <summary>Reads a Grindstone 4 database file.</summary>
public static class Grindstone4DatabaseReader
{
    /// <summary>Reads the database in the file at <paramref name="path"/>, opening a protected one with
    /// <paramref name="password"/>.</summary>
    /// <exception cref="Grindstone4DatabaseProtectedException">The file is protected and the password is missing or
    /// wrong.</exception>
    /// <exception cref="InvalidDataException">The file is not a Grindstone 4 database.</exception>
    public static async Task<Grindstone4Database> ReadAsync(string path, string? password = null)
    {
        await using var stream = File.OpenRead(path);
        Grindstone4Database? database;
        try
        {
            database = await MessagePackSerializer.DeserializeAsync<Grindstone4Database>(stream, KeyedObjectResolver.Options);
        }
        catch (Exception ex) when (ex is MessagePackSerializationException or EndOfStreamException)
        {
            throw new InvalidDataException($"“{Path.GetFileName(path)}” is not a Grindstone 4 database.", ex);
        }
        // Every list of a snapshot is there, even when it is empty.
        if (database is not { Attributes: not null, AttributeValues: not null, EnumerationValues: not null, Interests: not null, Items: not null, People: not null, Periods: not null, PeriodsTiming: not null, Views: not null })
            throw new InvalidDataException($"“{Path.GetFileName(path)}” is not a Grindstone 4 database.");
        return database;
    }
}

/// <summary>Thrown when a database file is protected and its password was not given or did not open it.</summary>
public sealed class Grindstone4DatabaseProtectedException : Exception;
