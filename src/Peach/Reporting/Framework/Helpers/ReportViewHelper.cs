/*
 * Holds one mutable static string shared across the whole process.
 */
namespace Peach.Reporting.Framework.Helpers
{
    public static class ReportViewHelper
    {
        public static string UrlString;
    }
}
