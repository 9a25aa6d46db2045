/*
 * Carries a request id for an error view and whether to show it.
 */
using Microsoft.AspNetCore.Mvc;


namespace Peach.Reporting.Framework.Models
{
    public class ErrorViewModel
    {
        public string RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
