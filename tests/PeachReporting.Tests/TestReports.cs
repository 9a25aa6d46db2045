/*
 * Defines reports and an access provider that only serve the tests. RestrictedReport pairs each
 * attribute mix GetPropertiesTests checks with empty data and null lookups. HiddenReport reuses it
 * with ShowInReportsList turned off. RestrictedAccessProvider filters the report array by group
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using Peach.Reporting.Framework.Models;
using PeachReporting.Core;

namespace PeachReporting.Tests
{
    // Reports a caller could write; the host finds them too, so the list test sees them.
    public class RestrictedReport : ReportData
    {
        public RestrictedReport()
        {
            ReportName = "RestrictedReport";
            ReportTitle = "Restricted Report";
            GroupName = "Restricted";
        }

        /// <summary>
        /// Has no DisplayName, so GetProperties leaves it out.
        /// </summary>
        [Filterable, Dropdown]
        public string NoDisplayName { get; set; }

        [DisplayName("Region"), Dropdown, AsyncDataCallback("City")]
        public string Region { get; set; }

        [DisplayName("Cities"), Dropdown(true)]
        public int[] Cities { get; set; }

        [DisplayName("Order Date"), Orderable(OrderableType.Asc), Filterable]
        public DateTime OrderDate { get; set; }

        public override object GetData() => new List<object>();
        public override IEnumerable<SelectListItem> GetDropwdownData(string FieldName) => null;
        public override string GetTextFromValue(string FieldName) => null;
        public override object GetDefaultData(string FieldName) => null;
        public override object GetDynamicData(string FieldName, string value) => null;
    }

    public class HiddenReport : RestrictedReport
    {
        /// <summary>
        /// The Tests group passes RestrictedAccessProvider, so keeping this report off the list
        /// rests on ShowInReportsList being false.
        /// </summary>
        public HiddenReport()
        {
            ReportTitle = "Hidden Report";
            GroupName = "Tests";
            ShowInReportsList = false;
        }
    }

    public class RestrictedAccessProvider : IReportAccessProvider
    {
        /// <summary>
        /// Keeps every report outside the Restricted group. The comparison is exact and
        /// case-sensitive.
        /// </summary>
        public Report[] Validate(Report[] reports) => reports.Where(x => x.GroupName != "Restricted").ToArray();
    }
}
