namespace Tachyon.Data;

internal static class Nearest
{
    /// <summary>
    /// Bounds for how many entries a listing shows in full and how many nearest ones it shows.
    /// </summary>
    private const int listedWhole = 20;
    private const int listedNearest = 5;

    /// <summary>
    /// Lists the names nearest to the given one first, by edit distance ignoring case: all of them
    /// when there are few, otherwise only the nearest few.
    /// </summary>
    public static IReadOnlyList<string> Names(string name, IReadOnlyList<string> names) =>
        [.. names.OrderBy(candidate => Distance(name.ToUpperInvariant(), candidate.ToUpperInvariant()))
            .Take(names.Count <= listedWhole ? listedWhole : listedNearest)];

    /// <summary>
    /// The Levenshtein distance: the fewest single-character insertions, deletions and substitutions
    /// that turn one text into the other.
    /// </summary>
    private static int Distance(string a, string b)
    {
        var previous = Enumerable.Range(0, b.Length + 1).ToArray();
        for (var i = 1; i <= a.Length; i++)
        {
            var current = new int[b.Length + 1];
            current[0] = i;
            for (var j = 1; j <= b.Length; j++)
                current[j] = Math.Min(Math.Min(current[j - 1], previous[j]) + 1, previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            previous = current;
        }
        return previous[b.Length];
    }
}
