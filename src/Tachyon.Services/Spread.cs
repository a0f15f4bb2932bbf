/*
 * Holds a list-appending helper and the largest value a decimal's 96-bit significand can hold.
 */
namespace Tachyon.Services;

using System.Collections.Generic;
using System.Numerics;

static class Spread
{

    /// <summary>
    /// Adds to the given list in place and returns that same list, not a copy.
    /// </summary>
    public static List<T> Collect<T>(List<T> values, T element)
    {
        values.Add(element);
        return values;
    }

    private static readonly BigInteger largestDecimalSignificand = (BigInteger.One << 96) - 1;

}
