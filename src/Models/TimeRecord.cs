/*
 * A SQLite row for a single in or out event, with its date, time and daily total all stored as
 * strings.
 */
using SQLite;

namespace TimeInOffice.Models
{
    public class TimeRecord
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; } = 0;
        public string dateOnly { get; set; } = "";
        public string datetime { get; set; } = "";
        public string inorout { get; set; } = "";
        public string totalForDay { get; set; } = "0";
    }
}
