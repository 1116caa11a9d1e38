/*
 * Holds one app-wide flag that is true while no work session is being counted.
 */
namespace TimeInOffice.Helper
{
    public class GlobleVariables
    {
        public static bool IsExited { get; set; } = true;
        public GlobleVariables() { }
    }
}
