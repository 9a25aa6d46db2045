// Stand-in for the Rotativa.AspNetCore package, which is not served here: renders a view through
// the request's view engine and hands the HTML to wkhtmltopdf (on PATH), which makes the PDF.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Rotativa.AspNetCore.Options;

namespace Rotativa.AspNetCore
{
    public class ViewAsPdf : ActionResult
    {
        public ViewAsPdf(string viewName, object model)
        {
            ViewName = viewName;
            Model = model;
        }

        public string ViewName { get; set; }
        public object Model { get; set; }
        public Size? PageSize { get; set; }
        public Margins PageMargins { get; set; }
        public string CustomSwitches { get; set; }
        public int? MinimumFontSize { get; set; }
        public Orientation? PageOrientation { get; set; }

        public async Task<byte[]> BuildFile(ActionContext context)
        {
            var html = await RenderView(context);

            var arguments = "--quiet";
            if (PageSize != null) arguments += " --page-size " + PageSize;
            if (PageOrientation != null) arguments += " --orientation " + PageOrientation;
            if (PageMargins != null)
                arguments += $" -T {PageMargins.Top}mm -R {PageMargins.Right}mm -B {PageMargins.Bottom}mm -L {PageMargins.Left}mm";
            if (MinimumFontSize != null) arguments += " --minimum-font-size " + MinimumFontSize;
            arguments += " " + CustomSwitches + " - -";

            // This stub looks up wkhtmltopdf by name on PATH, whereas Rotativa.AspNetCore runs the
            // binary from the folder given to RotativaConfiguration.Setup.
            var start = new ProcessStartInfo("wkhtmltopdf", arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            var pdf = new MemoryStream();
            var output = process.StandardOutput.BaseStream.CopyToAsync(pdf);
            var errors = process.StandardError.ReadToEndAsync();
            await process.StandardInput.WriteAsync(html);
            process.StandardInput.Close();
            await Task.WhenAll(output, errors);
            await process.WaitForExitAsync();
            if (process.ExitCode != 0)
                throw new InvalidOperationException("wkhtmltopdf failed: " + errors.Result);
            return pdf.ToArray();
        }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            var pdf = await BuildFile(context);
            // Only the content type is set here. Rotativa's result also sends a
            // Content-Disposition attachment header when its FileName is set, and this stub has no
            // FileName.
            context.HttpContext.Response.ContentType = "application/pdf";
            await context.HttpContext.Response.Body.WriteAsync(pdf);
        }

        async Task<string> RenderView(ActionContext context)
        {
            var services = context.HttpContext.RequestServices;
            var result = services.GetRequiredService<ICompositeViewEngine>().FindView(context, ViewName, true);
            result.EnsureSuccessful(null);
            var viewData = new ViewDataDictionary(services.GetRequiredService<IModelMetadataProvider>(), context.ModelState) { Model = Model };
            var tempData = services.GetRequiredService<ITempDataDictionaryFactory>().GetTempData(context.HttpContext);
            using var writer = new StringWriter();
            await result.View.RenderAsync(new ViewContext(context, result.View, viewData, tempData, writer, new HtmlHelperOptions()));
            return writer.ToString();
        }
    }
}
