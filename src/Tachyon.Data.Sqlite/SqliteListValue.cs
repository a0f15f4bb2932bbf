using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Preset <see cref="DynamoListValue"/> value.
    /// </summary>
    /// <param name="id">
    /// The <see cref="Id"/>.
    /// </param>
    /// <param name="traitId">
    /// The <see cref="TraitId"/>.
    /// </param>
    public class SqliteListValue(Guid id, Guid traitId)
    {
        /// <summary>
        /// Gets the item's unique <see cref="TachyonValueBase.Id"/>.
        /// </summary>
        [Key]
        public Guid Id { get; private set; } = id;

        /// <summary>
        /// Gets the <see cref="DynamoListValue.Trait"/> <see cref="TachyonValueBase.Id"/>.
        /// </summary>
        /// <remarks>
        /// Foreign key to <see cref="SqliteTrait.Id"/>.
        /// </remarks>
        public Guid TraitId { get; private set; } = traitId;

        /// <summary>
        /// Gets the <see cref="DynamoListValue.Trait"/>.
        /// </summary>
        [ForeignKey(nameof(TraitId))]
        public SqliteTrait Trait { get; private set; }

        /// <summary>
        /// Gets the values corresponding to the item and its <see cref="TraitValue.Trait"/>.
        /// </summary>
        [InverseProperty("ForListValue")]
        public ICollection<SqliteTraitValue> TraitValues { get; } = [];
    }
}
