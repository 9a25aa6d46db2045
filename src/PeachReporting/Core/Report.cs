/*
 * ReportData is the abstract base for a report. It carries naming, grouping, rights and output
 * defaults, plus hooks that return data, dropdown items and defaults by field name. Report copies
 * a ReportData's descriptive fields together with the concrete type, giving an entry for a report
 * list. ReportDataContainer pairs a report name with a ReportData instance and uses reflection to
 * describe that instance's properties as PropertyData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PeachReporting.Core
{
    // Action to be displayed in reports list
    public class Report
    {
        /// <summary>
        /// data must be non-null. AssemblyName receives the type's full name, not an assembly name.
        /// Rights receives the same list reference as data.Rights.
        /// </summary>
        public Report(ReportData data, System.Type t) { 
            Name = data.ReportName;
            Title = data.ReportTitle;
            Description = data.ReportDescription;
            AssemblyName = t.FullName;
            type = t;
            GroupName = data.GroupName;
            ShowInReportList = data.ShowInReportsList;
            Rights = data.Rights;
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public string AssemblyName { get; set; }
        public System.Type type { get; set; }

        public string GroupName { get; set; }
        public bool ShowInReportList { get; set; }

        public List<object> Rights { get; set; }
    }


    public abstract class ReportData
    {
        public string ReportName;
        public string ReportTitle;
        public string ReportDescription;
        public string GroupName;
        public List<object> Rights { get; set; }

        public abstract object GetData();

        /// <summary>
        /// The string argument names the field being asked about; each derived report decides how
        /// to answer.
        /// </summary>
        public abstract IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> GetDropwdownData(string FieldName);

        public abstract string GetTextFromValue(string FieldName);

        public abstract object GetDefaultData(string FieldName);

        public abstract object GetDynamicData(string FieldName, string value);

        /// <summary>
        /// Defaults that derived reports can overwrite: header and footer shown, "report.pdf" as
        /// the file name, portrait orientation, and a listed report.
        /// </summary>
        public bool ShowHeader = true;
        public bool ShowFooter = true;
        public string ReportFilename = "report.pdf";

        public bool ShowInReportsList = true;

        public ReportOrientation _Orientation = ReportOrientation.Portrait;

        protected ReportData() { }
    }


    public class PropertyData
    {
        public string PropertyName { get; set; }
        public string PropertyDisplay { get; set; }
        public System.Type PropertyType { get; set; }
        public PropertyInfo obj { get; set; }
        public bool Orderable { get; set; }
        public bool Filterable { get; set; }

        public string TargetCallbackProperty { get; set; }
        public bool? DropDown { get; set; }
        public bool? MultiDropdown { get; set; }
    }

    public class ReportDataContainer
    {
        public string ReportName { get; set; }
        public ReportData Data { get; set; }

        // Universal method to get all properties and their attributes
        public PropertyData[] GetProperties()
        {
            List<PropertyData> _props = new();

            foreach (PropertyInfo info in Data.GetType().GetProperties())
            {
                string DisplayName = info.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false)
                    .OfType<System.ComponentModel.DisplayNameAttribute>()
                    .FirstOrDefault()?.DisplayName;

                if (DisplayName == null)
                    continue;

                // Stays empty when there is no callback attribute, and becomes null when the
                // attribute was built without a target.
                string TargetProperty = "";
                AsyncDataCallbackAttribute callback = info.GetCustomAttributes(typeof(AsyncDataCallbackAttribute), false)
                    .OfType<AsyncDataCallbackAttribute>()
                .FirstOrDefault();

                if (callback != null)
                    TargetProperty = callback.TargetProperty;

                DropdownAttribute dropdown = info.GetCustomAttributes(typeof(DropdownAttribute), false)
                    .OfType<DropdownAttribute>()
                    .FirstOrDefault();

                // Only the presence of the attribute is recorded; its Type and Target are not
                // copied.
                bool OrderableAttr = info.GetCustomAttributes(typeof(OrderableAttribute), false)
                    .OfType<OrderableAttribute>()
                    .FirstOrDefault() != null;

                bool FilterableAttr = info.GetCustomAttributes(typeof(FilterableAttribute), false)
                    .FirstOrDefault() != null;

                _props.Add(new PropertyData
                {
                    obj = info,
                    PropertyName = info.Name,
                    PropertyDisplay = DisplayName,
                    Filterable = FilterableAttr,
                    PropertyType = info.PropertyType,
                    Orderable = OrderableAttr,
                    TargetCallbackProperty = TargetProperty,
                    DropDown = dropdown != null,
                    MultiDropdown = dropdown != null && dropdown.multi,
                });
            }

            return _props.ToArray();
        }

    }
}
