/*
 * Carries a report name, a company id and a raw JSON filter string. Filter parses that string as a
 * string array on every read and returns null when no filter string is set.
 */
using Newtonsoft.Json;


#nullable disable
namespace PeachReporting.Core
{
    public class ReportHeaderModel
    {
        public string[] Filter { get { return FilterData == null ? null : JsonConvert.DeserializeObject<string[]>(FilterData); } }
        public string ReportName { get; set; }
        public string FilterData { get; set; }
        public string CompanyId { get; set; }
    }
}
