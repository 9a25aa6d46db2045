namespace Peach.Reporting.Framework.Models
{
    using PeachReporting.Core;

    public interface IReportAccessProvider
    {
        /// <summary>
        /// Reports before displaying on UI
        /// </summary>
        Report[] Validate( Report[] reports );
    }
}
