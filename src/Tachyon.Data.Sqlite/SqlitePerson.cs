using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Generic person.
    /// </summary>
    public class SqlitePerson
    {
        /// <summary>
        /// Gets the item's unique <see cref="TachyonValueBase.Id"/>.
        /// </summary>
        [Key]
        public Guid Id { get; init; }

        /// <summary>
        /// Gets assignments which correspond to the item.
        /// </summary>
        [InverseProperty("Person")]
        public ICollection<SqliteAssignment> Assignments { get; } = [];

        /// <summary>
        /// Gets or sets the interval beginning at which the item's availability is changed to not-available.
        /// </summary>
        public PersonAway Away { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TimingTimeSlice"/>'s <see cref="TachyonValueBase.Id"/>.
        /// </summary>
        /// <remarks>
        /// Foreign key to <see cref="SqliteTimeSlice.Id"/>.
        /// </remarks>
        public Guid? TimingTimeSliceId { get; set; }

        /// <summary>
        /// Gets or sets a time slice within the item's work schedule.
        /// </summary>
        [ForeignKey(nameof(TimingTimeSliceId))]
        public SqliteTimeSlice TimingTimeSlice { get; set; }

        /// <summary>
        /// Gets the values corresponding to the item and its <see cref="TraitValue.Trait"/>.
        /// </summary>
        [InverseProperty("ForPerson")]
        public ICollection<SqliteTraitValue> TraitValues { get; } = [];
    }
}
