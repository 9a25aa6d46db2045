/*
 * Tests three pieces without the host. The static Test.SortList orders boxed rows by a named
 * property. ReportDataContainer.GetProperties reads the filter, dropdown and order flags from a
 * report's attributes. ChartModel.AddDataSet turns names and values into series points whose
 * filled fields depend on the series type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peach.Reporting.Framework.Models;
using PeachReporting.Core;
using PeachReportingFramework.Controllers;
using Xunit;

namespace PeachReporting.Tests
{
    public class SortListTests
    {
        public class Row
        {
            public DateTime OrderDate { get; set; }
            public int? Rank { get; set; }
        }

        /// <summary>
        /// Boxes rows dated on the given days of one month, because SortList takes a
        /// List&lt;object&gt;.
        /// </summary>
        static List<object> Rows(params int[] days) => days.Select(d => (object)new Row { OrderDate = new DateTime(2026, 1, d) }).ToList();

        static int[] Days(List<object> rows) => rows.Select(x => ((Row)x).OrderDate.Day).ToArray();

        [Fact]
        public void SortsAscendingByTheDisplayNameWithoutSpaces()
        {
            // The display name "Order Date" finds the OrderDate property once its space is
            // dropped.
            Assert.Equal(new[] { 1, 2, 3 }, Days(Test.SortList(Rows(2, 3, 1), "Order Date", true)));
        }

        [Fact]
        public void SortsDescending()
        {
            // Passing false sorts descending.
            Assert.Equal(new[] { 3, 2, 1 }, Days(Test.SortList(Rows(2, 3, 1), "OrderDate", false)));
        }

        [Fact]
        public void SortsNullsFirst()
        {
            var rows = new int?[] { 2, null, 1, 3 }.Select(x => (object)new Row { Rank = x }).ToList();
            // Rank is an int?, and the null rank sorts before every value in ascending order.
            Assert.Equal(new int?[] { null, 1, 2, 3 }, Test.SortList(rows, "Rank", true).Select(x => ((Row)x).Rank));
        }

        [Fact]
        public void ReturnsAnEmptyListAsItIs()
        {
            var empty = new List<object>();
            // An empty list comes back as the very same instance, and the unknown field name
            // raises nothing.
            Assert.Same(empty, Test.SortList(empty, "NoSuchField", true));
        }
    }

    public class GetPropertiesTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so the properties are read afresh each time. The
        /// dictionary is keyed by property name.
        /// </summary>
        readonly Dictionary<string, PropertyData> properties = new ReportDataContainer { Data = new RestrictedReport() }
            .GetProperties().ToDictionary(x => x.PropertyName);

        [Fact]
        public void SkipsPropertiesWithoutDisplayName()
        {
            // NoDisplayName is dropped even though it is Filterable and Dropdown.
            Assert.Equal(new[] { "Cities", "OrderDate", "Region" }, properties.Keys.OrderBy(x => x));
        }

        [Fact]
        public void ReadsTheFlagsFromTheAttributes()
        {
            var region = properties["Region"];
            Assert.True(region.DropDown);
            Assert.False(region.MultiDropdown);
            Assert.Equal("City", region.TargetCallbackProperty);
            // Region has no Filterable or Orderable attribute, so both flags are false.
            Assert.False(region.Orderable || region.Filterable);

            var cities = properties["Cities"];
            Assert.True(cities.DropDown);
            Assert.True(cities.MultiDropdown);
            // Without AsyncDataCallback the target is an empty string, not null.
            Assert.Equal("", cities.TargetCallbackProperty);

            var date = properties["OrderDate"];
            Assert.Equal("Order Date", date.PropertyDisplay);
            // Orderable(OrderableType.Asc) sets Orderable, and the display name comes from
            // DisplayName.
            Assert.True(date.Orderable && date.Filterable);
            Assert.False(date.DropDown);
        }
    }

    public class ChartModelTests
    {
        static readonly string[] Names = { "North", "South" };
        static readonly int[] Values = { 12, 7 };

        [Fact]
        public void PieFillsNameAndCategoryChartsFillLabel()
        {
            var chart = new ChartModel("Sales", "pie");
            chart.AddDataSet("Pie", Names, Values);
            // The fourth argument gives this series its own type instead of the chart's pie.
            chart.AddDataSet("Column", Names, Values, "column");

            var pie = chart.data[0];
            Assert.Equal("pie", pie.type);
            Assert.Equal(new[] { "North", "South" }, pie.dataPoints.Select(x => x.name));
            Assert.Equal(new int?[] { 12, 7 }, pie.dataPoints.Select(x => x.y));
            // Pie points fill name and leave label null; the column series does the opposite.
            Assert.All(pie.dataPoints, x => Assert.Null(x.label));

            var column = chart.data[1];
            Assert.Equal(new[] { "North", "South" }, column.dataPoints.Select(x => x.label));
            Assert.All(column.dataPoints, x => Assert.Null(x.name));
        }

        [Fact]
        public void AnotherTypeGivesAnEmptySeries()
        {
            var chart = new ChartModel("Sales", "area");
            chart.AddDataSet("Area", Names, Values);
            // An area series is added, but it gets no points.
            Assert.Empty(chart.data.Single().dataPoints);
        }

        [Fact]
        public void NumericXFillsX()
        {
            var chart = new ChartModel("Sales", "line", true, 300);
            chart.AddDataSet("Line", new[] { 1, 2 }, Values);

            var series = chart.data.Single();
            Assert.Equal("line", series.type);
            Assert.True(series.showInLegend);
            // Integer x values are kept as strings in x, and width comes from the constructor's
            // last argument.
            Assert.Equal(new[] { "1", "2" }, series.dataPoints.Select(x => x.x));
            Assert.Equal(300, chart.width);
        }
    }
}
