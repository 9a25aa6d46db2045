/*
 * Lists the available report classes and turns a chosen one into an HTML page, an Excel workbook
 * or a PDF. The first controller instance scans the loaded assemblies for concrete ReportData
 * types and fills the shared static Reports list. It also copies each report's embedded view to
 * disk. The session holds the selected report key (ReportDataType) and, for dropdown refreshes,
 * the chosen filters (ReportFilters). _processData builds a fresh report instance, applies
 * query-string filters through set, and fetches and optionally sorts its rows. It relies on the
 * key already being in the session, which ViewReport or a PDF action that takes a report name
 * sets. The Excel export walks the rendered view's HTML, while the PDF actions pass the view to
 * Rotativa with wkhtmltopdf header and footer switches.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using HtmlAgilityPack;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using PeachReporting.Core;
using Peach.Reporting.Framework.Helpers;
using Peach.Reporting.Framework.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rotativa.AspNetCore;
using Settings = Peach.Reporting.Framework.Settings;


namespace PeachReportingFramework.Controllers
{
    public class ReportsController : Controller
    {
        /// <summary>
        /// Static, so every controller instance and request sees one catalog. The constructor fills
        /// it the first time it finds it empty.
        /// </summary>
        public static List<Report> Reports = new List<Report>();
        /// <summary>
        /// Guards the one-time scan so that two concurrent first requests cannot both fill Reports.
        /// </summary>
        static readonly object ReportsLock = new object();
        readonly IWebHostEnvironment _webHostEnvironment;
        private IRazorViewEngine _viewEngine;
        private ITempDataProvider _tempDataProvider;
        private IServiceProvider _serviceProvider;
        private readonly IHttpContextAccessor httpContextAccessor;
        /// <summary>
        /// Creates a base reports controller taking a Singleton Service Provider as a part of the dependency injection
        /// </summary>
        /// <param name="serviceProvider"></param>
        public ReportsController(IWebHostEnvironment webHostEnvironment, IRazorViewEngine viewEngine, ITempDataProvider tempDataProvider, IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor)
        {
            _webHostEnvironment = webHostEnvironment;
            _viewEngine = viewEngine;
            _tempDataProvider = tempDataProvider;
            _serviceProvider = serviceProvider;

            // One constructor at a time fills the shared list; the others wait and find it full.
            lock (ReportsLock)
            {
                // Only an empty list triggers the scan, so the assembly walk and the view copying
                // happen once per process, unless Reports is emptied later.
                if (!Reports.Any())
                {
                    Reports = new List<Report>();

                    List<Type> reports = new List<Type>();

                    foreach (var s in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        try
                        {
                            // GetTypes can throw for assemblies whose types cannot all be loaded.
                            // The catch below then skips that whole assembly rather than failing
                            // construction.
                            var exps = s.GetTypes().Where(x => typeof(ReportData).IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract).ToList();
                            if (exps.Any())
                            {
                                reports.AddRange(exps);
                            }
                        }
                        catch (Exception) { }
                    }

                    // Each line of the optional ExcludedReports.txt is compared with a type's
                    // FullName. If no type matches, FirstOrDefault gives null and Remove finds
                    // nothing to remove.
                    var file = _webHostEnvironment.ContentRootPath + "/ExcludedReports.txt";
                    if (System.IO.File.Exists(file))
                    {
                        var lines = System.IO.File.ReadAllLines(file);
                        foreach (var line in lines)
                        {
                            var type = reports.FirstOrDefault(x => x.FullName == line);
                            reports.Remove(type);
                        }
                    }


                    foreach (var type in reports)
                    {
                        // The instance is created through DI so report constructors can take
                        // services. It is kept in the Report entry to supply metadata such as
                        // ReportName.
                        var d = (ReportData)ActivatorUtilities.CreateInstance(_serviceProvider, type);
                        Reports.Add(new Report(d, type));
                        var viewname = d.ReportName + ".cshtml";
                        // Picks the first manifest resource whose name contains
                        // "<ReportName>.cshtml", so a report named Sales matches a resource ending
                        // in Sales.cshtml.
                        var resourcename = d.GetType().Assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains(viewname));

                        if (resourcename != null)
                        {
                            var resourcestream = d.GetType().Assembly.GetManifestResourceStream(resourcename);
                            using var reader = new StreamReader(resourcestream);
                            var text = reader.ReadToEnd();
                            // Writes the view into Views/Reports under the content root,
                            // overwriting any file of that name. This lets the view engine find it
                            // by name later.
                            System.IO.File.WriteAllText(_webHostEnvironment.ContentRootPath + "/Views/Reports/" + viewname, text);
                        }
                    }
                }
            }

            this.httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Builds a context on a new DefaultHttpContext rather than the current request, with only
        /// RequestServices set, so view lookup and rendering run with empty route data.
        /// </summary>
        private ActionContext GetActionContext()
        {
            var context = new DefaultHttpContext();
            context.RequestServices = _serviceProvider;
            return new ActionContext(context, new RouteData(), new ActionDescriptor());
        }

        #region [Partial View to string]
        /// <summary>
        /// Gets the path of a partial view.
        /// </summary>
        /// <param name="partialViewName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected string PartialViewToString(string partialViewName, object model = null)
        {
            // Returns only the located view's path, not rendered markup. FindView is called with
            // isMainPage false.
            var actionContext = GetActionContext();
            var viewEngineResult = _viewEngine.FindView(actionContext, partialViewName, false);

            return viewEngineResult.View.Path;
        }
        #endregion

        /// <summary>
        /// Turns a view into a string value
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected string ViewToString(string viewName, object model = null)
        {
            var actionContext = GetActionContext();
            var viewEngineResult = _viewEngine.FindView(actionContext, viewName, false);

            using (var sw = new StringWriter())
            {
                // The model goes in through a fresh ViewDataDictionary, and the output goes to the
                // StringWriter that supplies the returned string.
                var viewContext = new ViewContext(
                    actionContext,
                    viewEngineResult.View,
                    new ViewDataDictionary<object>(
                        metadataProvider: new EmptyModelMetadataProvider(),
                        modelState: new ModelStateDictionary())
                    {
                        Model = model
                    },
                    new TempDataDictionary(
                        actionContext.HttpContext,
                        _tempDataProvider),
                    sw,
                    new HtmlHelperOptions()
                );

                // Waits synchronously for the async render so the method can return a plain
                // string.
                viewEngineResult.View.RenderAsync(viewContext).GetAwaiter().GetResult();
                return sw.ToString();
            }
        }

        /// <summary>
        /// Main page for viewing the available reports
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // Access providers are rediscovered by an assembly scan on every call and are not
            // cached like Reports.
            var reportAccess = new List<Type>();
            foreach (var s in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    var exps = s.GetTypes().Where(x => typeof(IReportAccessProvider).IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract).ToList();
                    if (exps.Any())
                    {
                        reportAccess.AddRange(exps);
                    }
                }
                catch (Exception) { }
            }

            // Works on an array copy, so providers filter this request's list without touching the
            // shared catalog.
            var reportList = Reports.ToArray();
            foreach (var access in reportAccess)
            {
                IReportAccessProvider provider = (IReportAccessProvider)ActivatorUtilities.CreateInstance(_serviceProvider, access);
                // Providers are chained: each receives the output of the previous one, so a report
                // appears only if every provider keeps it.
                reportList = provider.Validate(reportList);
            }

            // Sorts by Title and then drops reports with ShowInReportList false. Hidden reports
            // stay reachable by key through the other actions.
            return View(reportList.OrderBy(x => x.Title).Where(x => x.ShowInReportList).ToList());
        }



        public ActionResult ViewReport(string report, string name)
        {
            // Records which report this session is working with. GetDynamicData and _processData
            // read this key back.
            httpContextAccessor.HttpContext.Session.SetString("ReportDataType", report);

            ViewBag.ReportName = name;

            // GetReport returns null when no catalog entry has this key.
            ReportData reportdata = GetReport(report);

            ViewBag.Type = new ReportDataContainer() { Data = reportdata };
            // Resets the stored filters to an empty JSON object so selections from an earlier
            // report do not carry over into GetDynamicData.
            httpContextAccessor.HttpContext.Session.SetString("ReportFilters", JsonConvert.SerializeObject(new Dictionary<string, string>()));
            return View();
        }

        /// <summary>
        /// Looks up the catalog by Report.AssemblyName and creates a new instance on every call.
        /// Filters set on one request's instance therefore never leak into another.
        /// </summary>
        private ReportData GetReport(string assemblyName)
        {
            var report = Reports.FirstOrDefault(x => x.AssemblyName == assemblyName);
            if (report != null)
            {
                return (ReportData)ActivatorUtilities.CreateInstance(_serviceProvider, report.type);
            }
            return null;
        }

        [HttpGet]
        public JsonResult GetDynamicData(string FieldName, string Value)
        {
            // Depends on ViewReport having stored ReportFilters and ReportDataType earlier in the
            // session.
            var filters = JsonConvert.DeserializeObject<Dictionary<string, string>>(httpContextAccessor.HttpContext.Session.GetString("ReportFilters"));
            // The newest selection overwrites any earlier value for the same field. The whole
            // dictionary is saved back so later calls keep building on it.
            filters[FieldName] = Value;
            httpContextAccessor.HttpContext.Session.SetString("ReportFilters", JsonConvert.SerializeObject(filters));
            ReportData modclass = GetReport(this.HttpContext.Session.GetString("ReportDataType"));
            // Every stored filter that matches a property name is reapplied to the fresh instance.
            // Comma-separated values become multiple values, so "3,5" reaches set as two entries.
            foreach (var item in modclass.GetType().GetProperties())
            {
                if (filters.ContainsKey(item.Name))
                {
                    set(item, ref modclass, new StringValues(filters[item.Name].Split(',')));
                }
            }

            return Json(modclass.GetDynamicData(FieldName, Value));
        }

        [HttpGet]
        public ActionResult ReportHeader(ReportHeaderModel model)
        {
            return View(model);
        }

        [HttpGet]
        public ActionResult GetCSV()
        {
            // Top-level HTML nodes named link or style are skipped, as are names containing "#"
            // such as text and comment nodes.
            string[] ignore = new string[] { "link", "style", "#" };
            Response.Headers.Add("Content-type", "application/vnd.ms-excel");
            var origClass = _processData(this.Request, out var modclass, out var Filters);
            string delimiter = ",";

            // Renders the report's own view with the processed rows, so the workbook mirrors the
            // on-screen layout instead of reading the data directly.
            var renderedview = ViewToString("Reports/" + modclass.ReportName, origClass);

            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(renderedview);
            var mainTable = doc.DocumentNode.ChildNodes.FirstOrDefault(x => x.Name == "table")?.ChildNodes.Where(x => x.Name == "thead" || x.Name == "tbody" || x.Name == "tfoot").SelectMany(x => x.ChildNodes.Where(y => y.Name != "#text"));


            using ExcelPackage excel = new ExcelPackage();
            // Row 1 holds the title, so filter lines start at row 2.
            int row = 2;
            var workSheet = excel.Workbook.Worksheets.Add("Page 1");

            workSheet.Cells[1, 1].Value = modclass.ReportTitle;
            // Merges A1:C1 for the title. Disposing the range does not undo the merge.
            using (var range = workSheet.Cells["A1:C1"])
            {
                range.Merge = true;
            }
            workSheet.Cells[1, 1].Style.Font.Size = 16;

            // Filter descriptions go down column G, one per row, beside the title.
            workSheet.Cells[1, 7].Value = "Filters";
            foreach (var item in Filters)
            {
                workSheet.Cells[row, 7].Value = item;
                row++;
            }

            // Draws a medium top border across columns A to G on the first row after the last
            // filter. With two filters in rows 2 and 3, that is row 4; with none, row 2.
            for (int i = 1; i <= 7; i++)
            {
                workSheet.Cells[row, i].Style.Border.Top.Style = ExcelBorderStyle.Medium;
            }

            row++;
            // Each top-level node advances the row once before writing, which leaves one blank row
            // between blocks.
            foreach (var node in doc.DocumentNode.ChildNodes.Where(y => !y.Name.Contains("#") && !ignore.Contains(y.Name)))
            {
                row++;
                if (node.Name == "table")
                {
                    // Walks the rows of thead, tbody and tfoot in document order and ignores
                    // whitespace text nodes between them.
                    foreach (var tableRow in node.ChildNodes.Where(x => x.Name == "thead" || x.Name == "tbody" || x.Name == "tfoot").SelectMany(x => x.ChildNodes.Where(y => y.Name != "#text")))
                    {
                        var cells = tableRow.ChildNodes.Where(x => x.Name != "#text").ToArray();
                        int n = 0;
                        for (int i = 0; i < cells.Length; i++)
                        {
                            // Line breaks are removed and entities decoded, so each cell holds one
                            // trimmed line of text.
                            workSheet.Cells[row, i + 1 + n].Value = HtmlEntity.DeEntitize(cells[i].InnerText).Replace("\r\n", "").TrimStart().TrimEnd();
                            // Header and footer rows are bolded and get a top border to set them
                            // apart from body rows.
                            if (tableRow.ParentNode.Name == "thead" || tableRow.ParentNode.Name == "tfoot")
                            {
                                workSheet.Cells[row, i + 1 + n].Style.Font.Bold = true;
                                workSheet.Cells[row, i + 1 + n].Style.Border.Top.Style = ExcelBorderStyle.Medium;
                            }
                            var att = cells[i].Attributes["colspan"];
                            if (att != null)
                            {
                                // n shifts later cells right by the extra columns a span covers.
                                // With colspan 3 on the first cell, n becomes 2 and the next cell
                                // lands in column 4.
                                n += int.Parse(att.Value) - 1;
                            }
                        }
                        row++;
                    }
                }
                else
                {
                    // Non-table blocks are split on CRLF and written one line per row in column A.
                    // Lines that trim to a single character or less are dropped.
                    var split = HtmlEntity.DeEntitize(node.InnerText).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in split)
                    {
                        if (item.Trim().Length > 1)
                        {
                            workSheet.Cells[row, 1].Value = item.Trim();
                            row++;
                        }
                    }

                }
            }

            // Autofits only the used range, so columns size to the longest value written in them.
            workSheet.Cells[workSheet.Dimension.Address].AutoFitColumns();

            MemoryStream memorystream = new MemoryStream();
            excel.SaveAs(memorystream);
            // Spaces are removed from the title to form the file name, so "Monthly Sales" becomes
            // MonthlySales.xlsx.
            return File(memorystream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", modclass.ReportTitle.Replace(" ", "") + ".xlsx");
        }

        [HttpGet]
        public async Task<ActionResult> DisplayReport(string ReportName)
        {
            // Uses whichever report key is already in the session, since this action does not set
            // one.
            var origClass = _processData(this.Request, out var modclass, out var Filters);
            ReportHeaderModel rmodel = new ReportHeaderModel() { ReportName = modclass.ReportTitle, FilterData = JsonConvert.SerializeObject(Filters) };
            var header = "";

            if (this.Request.Host.Port == null)
            {
                header = "--header-html \"" + this.Request.Scheme + "://127.0.0.1" + this.Url.Action("ReportHeader", rmodel) + "\"";
            }
            else
            {
                header = "--header-html \"" + this.Request.Scheme + "://127.0.0.1:" + this.Request.Host.Port + this.Url.Action("ReportHeader", rmodel) + "\"";
            }
            Console.WriteLine(header);
            var footer = header + " --footer-left \"Printed on: " + DateTime.Now.Date.ToString("MM/dd/yyyy") + "\" --footer-right \" Page: [page]/[toPage]\" --footer-center \" \" --footer-font-size \"9\" --header-spacing \"1\" --footer-spacing \"3\"";

            Response.Headers.Add("Content-Disposition", "inline; filename=report.pdf");

            // Returns the report's view as a normal HTML response, using the sorted, typed rows as
            // its model.
            return View(modclass.ReportName, origClass);
        }

        [HttpGet]
        public async Task<string> PDFLink(string ReportName)
        {
            // Stores the key before _processData runs, because _processData reads the report type
            // only from the session.
            httpContextAccessor.HttpContext.Session.SetString("ReportDataType", ReportName);
            

            var origClass = _processData(this.Request, out var modclass, out var Filters);
            ReportHeaderModel rmodel = new ReportHeaderModel() { ReportName = modclass.ReportTitle, FilterData = JsonConvert.SerializeObject(Filters), CompanyId = "" };
            // Arguments are top, right, bottom, left in millimetres. The top grows from 10 to 35
            // below when a header page is added.
            var margin = new Rotativa.AspNetCore.Options.Margins(10, 5, 10, 5);
            var header = "";

            if (modclass.ShowHeader)
            {
                // wkhtmltopdf fetches the header as a separate page from the ReportHeader action.
                // The header model's properties travel as query-string values built by Url.Action.
                header = "--header-html \"" + ReportViewHelper.UrlString + this.Url.Action("ReportHeader", rmodel) + "\" --header-spacing \"1\" ";

                margin = new Rotativa.AspNetCore.Options.Margins(35, 5, 10, 5);
            }
            if (modclass.ShowFooter)
            {
                // [page] and [toPage] are wkhtmltopdf placeholders for the current page and the
                // page count. The date is the server's local date.
                header = header + "--footer-left \"Generated on: " + DateTime.Now.Date.ToString("MM/dd/yyyy") + "\" --footer-right \" Page: [page]/[toPage]\" --footer-center \" \" --footer-font-size \"9\" --footer-spacing \"3\"";
            }

            Response.Headers.Add("Content-Disposition", "inline; filename=report.pdf");

            // The switches built above, header and footer, are appended to Rotativa's own options.
            var report = new ViewAsPdf(modclass.ReportName, origClass)
            {
                PageSize = Rotativa.AspNetCore.Options.Size.A4,

                PageMargins = margin,
                CustomSwitches = header,
                MinimumFontSize = 10,
                PageOrientation = modclass._Orientation == ReportOrientation.Portrait ? Rotativa.AspNetCore.Options.Orientation.Portrait : Rotativa.AspNetCore.Options.Orientation.Landscape,
            };
            // A new GUID name per call keeps each generated file separate under the save location.
            var path = "/" + Guid.NewGuid().ToString() + ".pdf";
            var byteArray = await report.BuildFile(ControllerContext);
            var stream = new FileStream(_webHostEnvironment.WebRootPath + Settings.ReportSaveLocation + path, FileMode.OpenOrCreate);
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Close();

            // Returns the location relative to the web root, made of ReportSaveLocation plus the
            // file name, for the client to link to.
            return Settings.ReportSaveLocation + path;
        }

        public async Task<FileContentResult> PDFFile(string ReportName)
        {
            // Like PDFLink, sets the session key so that _processData resolves the requested
            // report.
            httpContextAccessor.HttpContext.Session.SetString("ReportDataType", ReportName);
            

            var origClass = _processData(this.Request, out var modclass, out var Filters);
            ReportHeaderModel rmodel = new ReportHeaderModel() { ReportName = modclass.ReportTitle, FilterData = JsonConvert.SerializeObject(Filters) };
            var header = "";
            if (modclass.ShowHeader)
            {
                // Builds the header URL from the incoming request's scheme and host. When the port
                // is known, it is added explicitly.
                if (this.Request.Host.Port == null) header = "--header-html \"" + this.Request.Scheme + "://" + this.Request.Host.ToString() + this.Url.Action("ReportHeader", rmodel) + "\"";
                else
                    header = "--header-html \"" + this.Request.Scheme + "://" + this.Request.Host.Host + ":" + this.Request.Host.Port + this.Url.Action("ReportHeader", rmodel) + "\"";
            }
            Console.WriteLine(header);
            // The footer string starts with the header switch, so CustomSwitches below carries
            // both.
            var footer = header + " --footer-left \"Printed on: " + DateTime.Now.Date.ToString("MM/dd/yyyy") + "\" --footer-right \" Page: [page]/[toPage]\" --footer-center \" \" --footer-font-size \"9\" --header-spacing \"1\" --footer-spacing \"3\"";

            Response.Headers.Add("Content-Disposition", "inline; filename=report.pdf");
            Response.Headers.Add("Content-Type", "application/pdf");







            ViewData["ReportName"] = modclass.ReportName;
            var generatedreport = new ViewAsPdf(modclass.ReportName, origClass)
            {
                PageSize = Rotativa.AspNetCore.Options.Size.A4,

                PageMargins = new Rotativa.AspNetCore.Options.Margins(modclass.ShowHeader ? 35 : 10, 5, 10, 5),
                CustomSwitches = footer,
                MinimumFontSize = 10,
                PageOrientation = modclass._Orientation == ReportOrientation.Portrait ? Rotativa.AspNetCore.Options.Orientation.Portrait : Rotativa.AspNetCore.Options.Orientation.Landscape,
            };
            var byteArray = await generatedreport.BuildFile(ControllerContext);
            // Returns the PDF bytes with the report title as the download name.
            return File(byteArray, "application/pdf", modclass.ReportTitle + ".pdf");
        }

        [HttpGet]
        public ViewAsPdf ViewPDF(string reportName)
        {
            // Records the requested report, then reuses GetPDF, which reads it back from the
            // session.
            httpContextAccessor.HttpContext.Session.SetString("ReportDataType", reportName);

            return GetPDF();
        }

        [HttpGet]
        public ViewAsPdf GetPDF()
        {
            var origClass = _processData(this.Request, out var modclass, out var Filters);
            // Invariant culture keeps the yyyy/MM/dd form independent of server locale.
            ViewData["Date"] = DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            ReportHeaderModel rmodel = new ReportHeaderModel() { ReportName = modclass.ReportTitle, FilterData = JsonConvert.SerializeObject(Filters) };
            var header = "";
            if (modclass.ShowHeader)
            {
                if (this.Request.Host.Port == null)
                {
                    header = "--header-html \"" + this.Request.Scheme + "://" + this.Request.Host.ToString() + this.Url.Action("ReportHeader", rmodel) + "\"";
                }
                else
                {
                    header = "--header-html \"" + this.Request.Scheme + "://" + this.Request.Host.Host + ":" + this.Request.Host.Port + this.Url.Action("ReportHeader", rmodel) + "\"";
                }
            }
            Console.WriteLine(header);
            var footer = header + " --footer-left \"Printed on: " + DateTime.Now.Date.ToString("MM/dd/yyyy") + "\" --footer-right \" Page: [page]/[toPage]\" --footer-center \" \" --footer-font-size \"9\" --header-spacing \"1\" --footer-spacing \"3\"";

            Response.Headers.Add("Content-Disposition", "inline; filename=report.pdf");


            var generatedreport = new ViewAsPdf(modclass.ReportName, origClass)
            {
                PageSize = Rotativa.AspNetCore.Options.Size.A4,

                PageMargins = new Rotativa.AspNetCore.Options.Margins(modclass.ShowHeader ? 35 : 10, 5, 10, 5),
                CustomSwitches = "--no-stop-slow-scripts --javascript-delay 500 " + footer,
                MinimumFontSize = 10,
                PageOrientation = modclass._Orientation == ReportOrientation.Portrait ? Rotativa.AspNetCore.Options.Orientation.Portrait : Rotativa.AspNetCore.Options.Orientation.Landscape,
            };
            return generatedreport;
        }

        [HttpGet]
        public ActionResult Loading()
        {

            return View();
        }



        /// <summary>
        /// Converts the raw string values to the property's type, assigns them to the report, and
        /// returns " : " plus display text for the filter summary. Booleans, and dropdown arrays
        /// without text, return an empty string.
        /// </summary>
        private string set(PropertyInfo item, ref ReportData modclass, StringValues val)
        {
            if (item.GetCustomAttributes(typeof(DropdownAttribute), false).OfType<DropdownAttribute>().FirstOrDefault() != null)
            {
                string typeName = item.PropertyType.ToString();
                // Matches array property types by name, such as System.Int32[]. Each value is
                // parsed with int.Parse, so "3","5" becomes {3, 5}.
                if (typeName.Contains("[]"))
                {
                    var values = val.Select(x => int.Parse(x)).ToArray();
                    item.SetValue(modclass, values);
                    // The dropdown's display text comes from the report, so the summary shows
                    // labels rather than IDs.
                    var text = modclass.GetTextFromValue(item.Name);
                    return string.IsNullOrEmpty(text) ? "" : " : " + text;
                }
            }
            if (item.PropertyType == typeof(DateTime))
            {
                // Only the first value is used. The summary echoes it in yyyy/MM/dd form.
                item.SetValue(modclass, DateTime.Parse(val.FirstOrDefault()));
                return " : " + (((DateTime)item.GetValue(modclass, null)).ToString("yyyy/MM/dd"));
            }
            else if (item.PropertyType == typeof(int?) || item.PropertyType == typeof(int) || item.PropertyType == typeof(long))
            {
                // Int, nullable int and long properties all receive the value through
                // Convert.ToInt32.
                item.SetValue(modclass, Convert.ToInt32(val.FirstOrDefault()));
                if (item.GetCustomAttributes(typeof(DropdownAttribute), false).OfType<DropdownAttribute>().FirstOrDefault() != null)
                {
                    return " : " + modclass.GetTextFromValue(item.Name);
                }
                return " : " + item.GetValue(modclass, null)?.ToString();
            }
            else if (item.PropertyType == typeof(string))
            {
                item.SetValue(modclass, val.FirstOrDefault());
                if (item.GetCustomAttributes(typeof(DropdownAttribute), false).OfType<DropdownAttribute>().FirstOrDefault() != null)
                {
                    return " : " + modclass.GetTextFromValue(item.Name);
                }
                return " : " + item.GetValue(modclass, null)?.ToString();
            }
            else if (item.PropertyType == typeof(Guid))
            {
                item.SetValue(modclass, Guid.Parse(val.FirstOrDefault()));
                return " : " + item.GetValue(modclass, null)?.ToString();
            }
            else if (item.PropertyType == typeof(bool))
            {
                // Only the exact value "on", which HTML checkboxes send when ticked, counts as
                // true.
                item.SetValue(modclass, val.FirstOrDefault() == "on");
            }
            else
            {
                // Any other property type receives the first raw string unchanged.
                item.SetValue(modclass, val.FirstOrDefault());
                return " : " + item.GetValue(modclass, null)?.ToString();
            }
            return "";
        }

        object _processData(HttpRequest Request, out ReportData modclass, out List<string> Filters)
        {
            // The sort field and direction come from the query string. A value of "-1" means no
            // sorting.
            string OrderProperty = Request.Query["orderProperty"].FirstOrDefault();
            string OrderType = Request.Query["orderType"].FirstOrDefault();
            // Resolves the report from the session key stored by ViewReport or a PDF action. If
            // that key does not match a catalog entry, modclass is null.
            modclass = GetReport(httpContextAccessor.HttpContext.Session.GetString("ReportDataType"));


            Filters = new List<string>();

            foreach (var item in modclass.GetType().GetProperties())
            {
                // Each public property of the report is filled from a query parameter with the
                // same name.
                StringValues val = Request.Query[item.Name];
                string displaydata = item.GetCustomAttributes(typeof(DisplayNameAttribute), false).OfType<DisplayNameAttribute>().FirstOrDefault()?.DisplayName;

                // Missing, empty or "0" values count as no filter and leave the property at its
                // default.
                if (val.FirstOrDefault() == null || val.FirstOrDefault() == "" || val.FirstOrDefault() == "0")
                {
                    continue;
                }
                // A single comma-joined value is split, so "1,2" is handled the same as two
                // separate parameters.
                if (val.FirstOrDefault().Contains(','))
                {
                    val = new StringValues(val.FirstOrDefault().Split(','));
                }

                string text = set(item, ref modclass, val);
                // Only properties with a DisplayName appear in the filter summary, for example
                // "Region : North".
                if (!string.IsNullOrEmpty(displaydata))
                    Filters.Add(displaydata + text);
            }
            object origClass = modclass.GetData();
            Type objType = origClass.GetType();
            // The report's data must be an IEnumerable of a reference type for this view as
            // IEnumerable<object> to succeed.
            var rows = ((IEnumerable<object>)origClass);
            if (OrderProperty != null && OrderProperty != "-1")
            {
                switch (OrderType)
                {
                    case "-1":
                        break;
                    case "1":
                        // Order type "1" passes true and "2" passes false to SortList. Any other
                        // order type leaves the rows in their original order.
                        origClass = Test.SortList<object>(rows.ToList(), OrderProperty, true);
                        break;
                    case "2":
                        origClass = Test.SortList<object>(rows.ToList(), OrderProperty, false);
                        break;
                }
            }
            // Takes the first generic argument of the original data type, so List<Row> gives Row.
            // The data type must therefore be generic.
            Type elementType = objType.GetGenericArguments()[0];
            MethodInfo castMethod = typeof(Enumerable).GetMethod("Cast")
                                                     .MakeGenericMethod(elementType);
            // Cast<Row> restores a typed sequence whether or not sorting ran, so strongly typed
            // report views can bind to it.
            origClass = castMethod.Invoke(null, new[] { origClass }); // Casts back to the original element type

            // Shares the view name with the layout through ViewData.
            ViewData["ReportName"] = modclass.ReportName;
            return origClass;
        }
    }
}
