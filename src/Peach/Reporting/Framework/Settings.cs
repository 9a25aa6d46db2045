/*
 * Holds one static, process-wide report save location that any code can set.
 */
namespace Peach.Reporting.Framework
{
    public static class Settings
    {
        public static string ReportSaveLocation { get; set; }
    }
}
