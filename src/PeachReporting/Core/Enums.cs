/*
 * Defines sort-direction options and a page orientation, whose zero default is Landscape.
 */
namespace PeachReporting.Core
{
    using Newtonsoft.Json;

    public enum OrderableType
    {
        Both,
        Asc,
        Desc
    }

    public enum ReportOrientation
    {
        Landscape = 0,//default
        Portrait = 1,
    }
}
