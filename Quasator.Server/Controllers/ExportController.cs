using System.Linq.Dynamic.Core;
using System.Reflection;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;
using Quasator.Server.Data;

namespace Quasator.Server.Controllers
{
    /// <summary>
    /// The list pages' exports: a set of quasatorContext as CSV or as an Excel workbook, with the
    /// grid's query: $filter and $orderby as the grid writes them (for example
    /// x => (x.Name ?? "").Contains("fire"), or true for no filter) and $select, whose entries may
    /// name a related property with an alias, as in "TypeOfEvent.Name as TypeOfEventName". The
    /// selected paths bring the related rows with them, so $expand has nothing left to add.
    /// </summary>
    public partial class ExportController : Controller
    {
        private readonly quasatorContext context;

        public ExportController(quasatorContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Written by CsvDataContractSerializerOutputFormatter.
        /// </summary>
        [HttpGet("/export/quasator/{set}/csv(fileName='{fileName}')")]
        public IActionResult ExportToCSV(string set, string fileName)
        {
            var items = ApplyQuery(set);
            if (items == null)
                return NotFound();

            Response.Headers.ContentDisposition = $"attachment; filename=\"{fileName}.csv\"";
            return new ObjectResult(items) { ContentTypes = { "text/csv" } };
        }

        [HttpGet("/export/quasator/{set}/excel(fileName='{fileName}')")]
        public IActionResult ExportToExcel(string set, string fileName)
        {
            var items = ApplyQuery(set);
            if (items == null)
                return NotFound();

            var columns = OutputFormatter.GetProperties(items.ElementType).Select(column => column.Key).ToList();
            using var workbook = new XLWorkbook();
            var sheet = workbook.AddWorksheet(set);
            for (var column = 0; column < columns.Count; column++)
                sheet.Cell(1, column + 1).Value = columns[column];

            var row = 2;
            foreach (var item in items)
            {
                for (var column = 0; column < columns.Count; column++)
                    sheet.Cell(row, column + 1).Value = XLCellValue.FromObject(OutputFormatter.GetValue(item, columns[column]));
                row++;
            }

            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", $"{fileName}.xlsx");
        }

        /// <summary>
        /// The set named in the route (case aside, a DbSet of quasatorContext) with the query
        /// string applied as System.Linq.Dynamic.Core reads it; null when there is no such set.
        /// </summary>
        private IQueryable ApplyQuery(string set)
        {
            var items = (IQueryable)typeof(quasatorContext)
                .GetProperty(set, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(context);
            if (items == null)
                return null;

            if (!string.IsNullOrEmpty(Request.Query["$filter"]))
                items = items.Where(Request.Query["$filter"].ToString());

            if (!string.IsNullOrEmpty(Request.Query["$orderby"]))
                items = items.OrderBy(Request.Query["$orderby"].ToString());

            if (!string.IsNullOrEmpty(Request.Query["$select"]))
                items = items.Select($"new ({Request.Query["$select"]})");

            return items;
        }
    }
}
