using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Peach.Reporting.Framework;
using Peach.Reporting.Framework.Helpers;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews().AddRazorRuntimeCompilation();
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddHttpContextAccessor();

// Saved PDFs go to wwwroot/reports; the PDF header is fetched from the app's own first address.
Settings.ReportSaveLocation = "/reports";
ReportViewHelper.UrlString = (builder.Configuration["urls"] ?? "http://localhost:5000").Split(';')[0].TrimEnd('/');

var app = builder.Build();

app.UseExceptionHandler("/Home/Error");
app.UseStaticFiles();
app.UseSession();
app.MapControllerRoute("default", "{controller=Reports}/{action=Index}/{id?}");

app.Run();
