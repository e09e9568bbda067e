/*
 * An output formatter that writes a queryable result as CSV for responses negotiated as text/csv.
 * Columns come from the OData $select list when the query string has one. Otherwise they are all
 * simple public properties of the element type. Cells are read through OutputFormatter and quoted
 * as needed. A header line of column names and one line per row are sent in a single write.
 */
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Quasator.Server.Data;

public class CsvDataContractSerializerOutputFormatter : TextOutputFormatter
{
    public CsvDataContractSerializerOutputFormatter() : base()
    {
        this.SupportedMediaTypes.Add("text/csv");
        SupportedEncodings.Add(System.Text.Encoding.Unicode);
    }

    public async override Task WriteResponseBodyAsync(OutputFormatterWriteContext context, Encoding selectedEncoding)
    {
        // This assumes the action returned an IQueryable, because any other object makes this cast
        // throw.
        var items = (IQueryable)context.Object;
        var querystring = context.HttpContext.Request.QueryString;

        // The test matches the text anywhere in the raw query string.
        var collection = querystring.Value.Contains("$select")
            ? OutputFormatter.GetPropertiesFromSelect(querystring.Value, items.ElementType)
            : OutputFormatter.GetProperties(items.ElementType);

        var rows = new StringBuilder();
        foreach (var row in items)
        {
            var cells = new List<string>();
            foreach (var propertyInfo in collection)
            {
                var value = OutputFormatter.GetValue(row, propertyInfo.Key);
                // A value holding a comma, a double quote or a line break is quoted, with each
                // double quote inside it doubled. Null becomes an empty cell.
                var cell = $"{value}".Trim();
                cells.Add(cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? $"\"{cell.Replace("\"", "\"\"")}\"" : cell);
            }
            rows.AppendLine(string.Join(",", cells.ToArray()));
        }
        
        // Header names come from the same column list as the cells, so their order always matches.
        await context.HttpContext.Response.WriteAsync(
            string.Join(",", collection.Select(c => c.Key)) + Environment.NewLine + rows,
            selectedEncoding,
            context.HttpContext.RequestAborted);
    }
}
