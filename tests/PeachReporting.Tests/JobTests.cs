/*
 * Runs the example host in memory through WebApplicationFactory and checks each reports endpoint
 * by the HTML, JSON, Excel workbook or PDF it returns. The class fixture shares one host across
 * all tests here. Most tests first call OpenReport, because the later requests read the report
 * from the session that call set up. The same HttpClient carries the session cookie between
 * requests, so a fresh client starts without a report. That is what the error-page test relies on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;
using PeachReporting.Example;
using Xunit;

namespace PeachReporting.Tests
{
    // Each job through the example host as it starts.
    public class JobTests : IClassFixture<WebApplicationFactory<HomeController>>
    {
        /// <summary>
        /// Filters to North and to products 1 and 3 (Apples, Plums), from a date before every row.
        /// orderType=1 sorts ascending by Order Date, as the DisplayReport test shows, and
        /// orderType=2 sorts descending.
        /// </summary>
        const string Query = "ReportName=PeachReporting.Example.SampleReport&Region=North&ProductIds=1&ProductIds=3&From=2025-01-01&orderProperty=Order+Date&orderType=1";

        readonly WebApplicationFactory<HomeController> factory;

        /// <summary>
        /// xUnit hands in the one factory shared by all tests of this class.
        /// </summary>
        public JobTests(WebApplicationFactory<HomeController> factory)
        {
            this.factory = factory;
        }

        // Opens the filter page, as a user does first; the session then holds the report.
        async Task<(HttpClient client, string page)> OpenReport()
        {
            var client = factory.CreateClient();
            // The report parameter is the full type name, the same value the later queries send as
            // ReportName.
            var page = await client.GetStringAsync("/Reports/ViewReport?report=PeachReporting.Example.SampleReport&name=Sample%20Sales");
            return (client, page);
        }

        /// <summary>
        /// Checks the PDF signature in the first five bytes. A body shorter than five bytes throws
        /// instead of returning false.
        /// </summary>
        static bool IsPdf(byte[] bytes) => Encoding.ASCII.GetString(bytes, 0, 5) == "%PDF-";

        [Fact]
        public async Task ListShowsVisibleReportsThatTheAccessProviderKeeps()
        {
            // Uses a fresh client with no session, since the list needs no opened report.
            var page = await factory.CreateClient().GetStringAsync("/");
            Assert.Contains("<h2>Sales</h2>", page);
            // The ampersand is HTML-encoded inside the link's attribute.
            Assert.Contains("/Reports/ViewReport?report=PeachReporting.Example.SampleReport&amp;name=Sample%20Sales", page);
            Assert.Contains("Orders by region, city and product.", page);
            // HiddenReport's group is Tests, which the access provider keeps, so only its
            // ShowInReportsList flag can hide it. RestrictedReport is in the group
            // RestrictedAccessProvider drops.
            Assert.DoesNotContain("Hidden Report", page);
            Assert.DoesNotContain("Restricted Report", page);
        }

        [Fact]
        public async Task FilterPageOffersTheDropdownsAndOrderOptions()
        {
            var (_, page) = await OpenReport();
            // data-target comes from Region's AsyncDataCallback("City"), and the multiple
            // attribute on ProductIds comes from Dropdown(true).
            Assert.Contains("<select id=\"Region\" name=\"Region\" data-target=\"City\">", page);
            Assert.Contains("<select id=\"ProductIds\" name=\"ProductIds\" multiple=\"multiple\"", page);
            Assert.Contains("<option value=\"3\">Plums</option>", page);
            // The value is SampleReport's GetDefaultData for From, written as yyyy-MM-dd for the
            // date input.
            Assert.Contains("<input type=\"date\" id=\"From\" name=\"From\" value=\"2026-01-01\" />", page);
            // The order option uses the display name, space included.
            Assert.Contains("<option value=\"Order Date\">Order Date</option>", page);
        }

        [Fact]
        public async Task DynamicDataGivesTheCitiesOfTheChosenRegion()
        {
            var (client, _) = await OpenReport();
            // Needs the session from OpenReport. The JSON field names are camel-cased, hence
            // "value".
            var json = await client.GetStringAsync("/Reports/GetDynamicData?FieldName=Region&Value=South");
            Assert.Contains("\"value\":\"Rome\"", json);
            Assert.Contains("\"value\":\"Naples\"", json);
            // Oslo belongs to North, so its absence shows the list was narrowed to South.
            Assert.DoesNotContain("Oslo", json);
        }

        [Fact]
        public async Task DisplayReportFiltersAndOrders()
        {
            var (client, _) = await OpenReport();
            var page = await client.GetStringAsync("/Reports/DisplayReport?" + Query);
            // (?s) lets . cross line breaks. Ascending order puts the older Oslo Plums row ahead
            // of the Oslo Apples row. Bergen is in North but sells Pears, id 2, so the product
            // filter removes it.
            Assert.Matches("(?s)2025-12-01.*Plums.*2026-01-05.*Apples", page);
            Assert.DoesNotContain("Bergen", page);

            page = await client.GetStringAsync("/Reports/DisplayReport?" + Query.Replace("orderType=1", "orderType=2"));
            // orderType=2 reverses the two dates.
            Assert.Matches("(?s)2026-01-05.*2025-12-01", page);
        }

        [Fact]
        public async Task ExcelSheetHoldsTitleFiltersAndTable()
        {
            var (client, _) = await OpenReport();
            // Despite its name, GetCSV answers with an xlsx workbook that EPPlus opens.
            var bytes = await client.GetByteArrayAsync("/Reports/GetCSV?" + Query);
            using var excel = new ExcelPackage(new MemoryStream(bytes));
            var sheet = excel.Workbook.Worksheets.First();
            // The export keeps a fixed layout: the title in A1, one filter line per row from G2,
            // the header in row 7 and the data from row 8.
            Assert.Equal("Sample Sales", sheet.Cells[1, 1].Text);
            Assert.Equal("Region : North", sheet.Cells[2, 7].Text);
            // The text for ProductIds comes from GetTextFromValue: names joined by a comma and a
            // space.
            Assert.Equal("Products : Apples, Plums", sheet.Cells[3, 7].Text);
            Assert.Equal(new[] { "Order Date", "Region", "City", "Product", "Amount" }, Enumerable.Range(1, 5).Select(i => sheet.Cells[7, i].Text));
            Assert.True(sheet.Cells[7, 1].Style.Font.Bold);
            Assert.Equal(new[] { "2025-12-01", "North", "Oslo", "Plums", "30" }, Enumerable.Range(1, 5).Select(i => sheet.Cells[8, i].Text));
            Assert.Equal("Apples", sheet.Cells[9, 4].Text);
            // Only two rows pass the filter, so row 10 is empty.
            Assert.Equal("", sheet.Cells[10, 1].Text);
        }

        [Fact]
        public async Task ExcelSheetTakesAViewWithoutTopLevelTableAndAnArrayFilterWithoutText()
        {
            // Opens RestrictedReport, whose GetData gives an empty list and whose GetTextFromValue
            // gives null.
            var client = factory.CreateClient();
            await client.GetStringAsync("/Reports/ViewReport?report=PeachReporting.Tests.RestrictedReport&name=Restricted");
            // Both queries reuse the same session. Without a filter, G2 stays empty.
            foreach (var query in new[] { "", "?Cities=1" })
            {
                using var excel = new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync("/Reports/GetCSV" + query)));
                var sheet = excel.Workbook.Worksheets.First();
                // With Cities=1 and no text from GetTextFromValue, the filter line holds only the
                // display name.
                Assert.Equal(query == "" ? "" : "Cities", sheet.Cells[2, 7].Text);
                // That filter line moves the expected Zürich cell down one row, from row 4 to row
                // 5.
                Assert.Equal("Zürich", sheet.Cells[query == "" ? 4 : 5, 1].Text);
            }
        }

        [Fact]
        public async Task PdfDownloadAndInlineArePdfs()
        {
            var (client, _) = await OpenReport();
            var download = await client.GetAsync("/Reports/PDFFile?" + Query);
            // PDFFile sends an attachment named after the report title. The name may arrive
            // quoted, hence the Trim.
            Assert.Equal("Sample Sales.pdf", download.Content.Headers.ContentDisposition.FileName.Trim('"'));
            Assert.True(IsPdf(await download.Content.ReadAsByteArrayAsync()));

            // ViewPDF returns a PDF inline, checked by its content type.
            var inline = await client.GetAsync("/Reports/ViewPDF?" + Query);
            Assert.Equal("application/pdf", inline.Content.Headers.ContentType.MediaType);
            Assert.True(IsPdf(await inline.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task PdfLinkNamesASavedPdf()
        {
            var (client, _) = await OpenReport();
            var link = await client.GetStringAsync("/Reports/PDFLink?" + Query);
            // The link sits under Settings.ReportSaveLocation, which Program sets to /reports. It
            // therefore maps to a file under the web root and is served by the static-file
            // middleware.
            Assert.StartsWith("/reports/", link);
            var file = factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath + link;
            try
            {
                Assert.True(IsPdf(File.ReadAllBytes(file)));
                Assert.True(IsPdf(await client.GetByteArrayAsync(link)));
            }
            finally
            {
                // Deletes the saved PDF even when an assertion fails, so runs leave no files
                // behind.
                File.Delete(file);
            }
        }

        [Fact]
        public async Task HeaderShowsNameAndFilterLines()
        {
            // FilterData is a URL-escaped JSON array of strings, and each entry becomes one div
            // under the title. No report is opened first.
            var page = await factory.CreateClient().GetStringAsync("/Reports/ReportHeader?ReportName=Sample%20Sales&FilterData=" + Uri.EscapeDataString("[\"Region : North\",\"From : 2025/01/01\"]"));
            Assert.Contains("<h2>Sample Sales</h2>", page);
            Assert.Contains("<div>Region : North</div>", page);
            Assert.Contains("<div>From : 2025/01/01</div>", page);

            // Without FilterData, the header shows the name and no filter lines.
            page = await factory.CreateClient().GetStringAsync("/Reports/ReportHeader?ReportName=Sample%20Sales");
            Assert.DoesNotContain("<div>", page);
        }

        [Fact]
        public async Task LoadingPageAsksForTheLink()
        {
            var page = await factory.CreateClient().GetStringAsync("/Reports/Loading?" + Query);
            // The loading page's script passes its own query string on to PDFLink.
            Assert.Contains("fetch(\"/Reports/PDFLink\" + location.search)", page);
        }

        [Fact]
        public async Task FailingRequestShowsTheErrorPageWithItsRequestId()
        {
            // No report was opened in this session, so there is no report to display.
            var response = await factory.CreateClient().GetAsync("/Reports/DisplayReport");
            // UseExceptionHandler re-executes /Home/Error but keeps the 500 status. The page shows
            // the request id that HomeController.Error puts in its model.
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Matches("Request ID:</strong> <code>[^<]+</code>", await response.Content.ReadAsStringAsync());
        }
    }
}
