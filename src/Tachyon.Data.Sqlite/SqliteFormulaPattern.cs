using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// SQLite-format formula pattern.
    /// </summary>
    /// <param name="Id">
    /// The pattern's <see cref="SqliteFormulaPattern.Id"/>.
    /// </param>
    /// <param name="Pattern">
    /// The pattern's <see cref="SqliteFormulaPattern.Pattern"/>.
    /// </param>
    [Index(nameof(PatternId), IsUnique = true)]
    public class SqliteFormulaPattern(long Id, FormulaPattern Pattern)
    {
        /// <summary>
        /// Gets the formula's database (SQLite format-specific) ID.
        /// </summary>
        [Key]
        public long Id { get; private set; } = Id;

        /// <summary>
        /// Gets the formula's <see cref="TachyonValueBase.Id"/>.
        /// </summary>
        public Guid PatternId { get; private set; } = Pattern.Id;

        /// <summary>
        /// Gets the formula pattern.
        /// </summary>
        public FormulaPattern Pattern { get; private set; } = Pattern;
    }
}
