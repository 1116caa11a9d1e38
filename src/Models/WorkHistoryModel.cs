/*
 * Plain data for one history entry: its date, its hours as text and its week number.
 */
namespace TimeInOffice.Models
{
    public class WorkHistoryModel
    {
        public int Id { get; set; }
        public string Date { get; set; }
        public string Hours { get; set; }
        public int weekNumber { get; set; }
    }
}
