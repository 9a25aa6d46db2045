/*
 * Backs the /Home/Error page the exception handler re-executes, passing the Activity id or else
 * the request's trace identifier.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Peach.Reporting.Framework.Models;

namespace PeachReporting.Example
{
    public class HomeController : Controller
    {
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
