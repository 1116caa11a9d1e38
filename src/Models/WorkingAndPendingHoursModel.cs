/*
 * One chart slice: a percentage value with its label.
 */
namespace TimeInOffice.Models
{
    public class WorkingAndPendingHoursModel
    {
        public double Hours { get; set; }
        public string Lable { get; set; }
    }
}
