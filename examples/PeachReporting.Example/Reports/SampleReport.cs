/*
 * Serves a fixed list of five orders as a report. The static tables hold the products, each
 * region's cities and the rows, and the attributed properties are the filters and the order option
 * the framework shows. GetData reads those properties to pick rows. GetDropwdownData,
 * GetDynamicData, GetDefaultData and GetTextFromValue supply the dropdown items, the cities of a
 * chosen region, a starting date and the filter text for exports. An empty string, the value of
 * each "All" item, turns a text filter off, as does a null product list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using PeachReporting.Core;

namespace PeachReporting.Example
{
    /// <summary>
    /// A report over a few in-memory orders; the controller sets the filter properties from the
    /// query before it calls GetData.
    /// </summary>
    public class SampleReport : ReportData
    {
        /// <summary>
        /// Shape of each order. The Excel test reads its columns as Order Date, Region, City,
        /// Product, Amount, in that order.
        /// </summary>
        public class Row
        {
            public DateTime OrderDate { get; set; }
            public string Region { get; set; }
            public string City { get; set; }
            public string Product { get; set; }
            public int Amount { get; set; }
        }

        // Ids start at 1: the controller skips a filter whose first value is "0".
        static readonly Dictionary<int, string> Products = new() { [1] = "Apples", [2] = "Pears", [3] = "Plums" };

        /// <summary>
        /// Maps each region to its cities. The keys are the Region choices, and the values feed the
        /// City list and GetDynamicData.
        /// </summary>
        static readonly Dictionary<string, string[]> Cities = new()
        {
            ["North"] = new[] { "Oslo", "Bergen" },
            ["South"] = new[] { "Rome", "Naples" },
        };

        /// <summary>
        /// Five orders shared by every instance. With Region North, products 1 and 3 and a From
        /// before all dates, GetData keeps the two Oslo rows: Apples 120 and Plums 30.
        /// </summary>
        static readonly List<Row> Rows = new()
        {
            new Row { OrderDate = new DateTime(2026, 1, 5), Region = "North", City = "Oslo", Product = "Apples", Amount = 120 },
            new Row { OrderDate = new DateTime(2026, 2, 9), Region = "North", City = "Bergen", Product = "Pears", Amount = 80 },
            new Row { OrderDate = new DateTime(2026, 3, 2), Region = "South", City = "Rome", Product = "Plums", Amount = 45 },
            new Row { OrderDate = new DateTime(2026, 3, 20), Region = "South", City = "Naples", Product = "Apples", Amount = 60 },
            new Row { OrderDate = new DateTime(2025, 12, 1), Region = "North", City = "Oslo", Product = "Plums", Amount = 30 },
        };

        public SampleReport()
        {
            ReportName = "SampleReport";
            ReportTitle = "Sample Sales";
            ReportDescription = "Orders by region, city and product.";
            GroupName = "Sales";
        }

        /// <summary>
        /// AsyncDataCallback names City as the field to refill when Region changes; the filter page
        /// renders it as data-target="City".
        /// </summary>
        [DisplayName("Region"), Filterable, Dropdown, AsyncDataCallback("City")]
        public string Region { get; set; }

        [DisplayName("City"), Filterable, Dropdown]
        public string City { get; set; }

        /// <summary>
        /// Dropdown(true) makes a multiple select. The chosen ids bind as an int array, so each one
        /// must be a Products key.
        /// </summary>
        [DisplayName("Products"), Filterable, Dropdown(true)]
        public int[] ProductIds { get; set; }

        [DisplayName("From"), Filterable]
        public DateTime From { get; set; }

        /// <summary>
        /// Only carries the order option; GetData never reads this property. The display name
        /// "Order Date" is what the query's orderProperty sends.
        /// </summary>
        [DisplayName("Order Date"), Orderable(OrderableType.Both)]
        public DateTime OrderDate { get; set; }

        public override object GetData()
        {
            // A null ProductIds means no product filter. An empty array gives an empty name list,
            // so no row passes. An id that is not a Products key throws KeyNotFoundException.
            var products = ProductIds?.Select(x => Products[x]).ToArray();
            // From is DateTime.MinValue when not set, which lets every row pass.
            return Rows.Where(x => (string.IsNullOrEmpty(Region) || x.Region == Region)
                && (string.IsNullOrEmpty(City) || x.City == City)
                && (products == null || products.Contains(x.Product))
                && x.OrderDate >= From).ToList();
        }

        public override IEnumerable<SelectListItem> GetDropwdownData(string FieldName)
        {
            switch (FieldName)
            {
                case "Region":
                    return Items(Cities.Keys);
                case "City":
                    // Gives all four cities, flattened in dictionary order, after the "All" item.
                    return Items(Cities.Values.SelectMany(x => x));
                case "ProductIds":
                    // Values are the ids as strings, which bind back into ProductIds. Unlike
                    // Region and City, this list has no "All" item.
                    return Products.Select(x => new SelectListItem(x.Value, x.Key.ToString()));
            }
            // Fields without a dropdown give null.
            return null;
        }

        public override string GetTextFromValue(string FieldName)
        {
            switch (FieldName)
            {
                case "Region":
                    return Region;
                case "City":
                    return City;
                case "ProductIds":
                    // Maps each chosen id back to its name, so ids 1 and 3 give "Apples, Plums".
                    return string.Join(", ", ProductIds.Select(x => Products[x]));
            }
            return null;
        }

        public override object GetDefaultData(string FieldName)
        {
            // Only From has a default, and the filter page shows it in its date input.
            return FieldName == "From" ? new DateTime(2026, 1, 1) : null;
        }

        public override object GetDynamicData(string FieldName, string value)
        {
            // Only Region drives a dependent list. A known region gives its cities, while null, ""
            // from the All item or an unknown name gives every city. Each list starts with All.
            return FieldName == "Region" ? Items(Cities.GetValueOrDefault(value ?? "") ?? Cities.Values.SelectMany(x => x)) : null;
        }

        static IEnumerable<SelectListItem> Items(IEnumerable<string> names)
        {
            // The All item's empty value is what GetData treats as no filter.
            return new[] { new SelectListItem("All", "") }.Concat(names.Select(x => new SelectListItem(x, x)));
        }
    }
}
