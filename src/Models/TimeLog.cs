/*
 * A SQLite row for one work session. OutTime stays at MinValue until the session is closed.
 */
using System;
using SQLite;

namespace TimeInOffice.Models
{
    public class TimeLog
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string DateOnly { get; set; } = "";
        public DateTime InTime { get; set; }
        public DateTime OutTime { get; set; }
    }
}
