/*
 * Stores in SQLite one row per Type, with an optional change timestamp.
 */
using System;
using SQLite;

namespace MiviLio.Models
{
    [Table("ChangeTracking")]
    public class ChangeTracking
    {
        [PrimaryKey]
        public int Type { get; set; }

        public DateTime? ChangeDate { get; set; }
    }
}
