/*
 * Checks the list pages' Export menu and the data API's CSV output. Export filters and sorts a
 * grid column in the rendered page, then picks an export item. It then fetches the address the
 * page navigated to through the same HttpClient, so the file comes from the real server. The
 * Events and PoliDivs tests compare that file's header and rows. The last test asks an OData set
 * for text/csv directly through the Accept header.
 */
extern alias client;
using Bunit;
using ClosedXML.Excel;
using client::Quasator.Client.Pages.Configuration.PoliDiv;
using client::Quasator.Client.Pages.Transactional.Event;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http.Json;
using System.Text.Json;
using static Quasator.Tests.PageContext;

namespace Quasator.Tests;

/// <summary>
/// Exports from the list pages' Export button, with the grid's column filter and sort, fetched
/// from the real server; and the data API's sets as text/csv.
/// </summary>
public class ExportTests : IClassFixture<QuasatorFactory>
{
    readonly QuasatorFactory factory;

    public ExportTests(QuasatorFactory factory) => this.factory = factory;

    /// <summary>
    /// Filters the grid by the column with that title, sorts by it, and chooses the export item.
    /// </summary>
    static async Task<HttpResponseMessage> Export(PageContext context, IRenderedComponent<IComponent> page, string column, string filter, string item)
    {
        Settle(page);
        // The column's index among the header titles also locates its filter cell in the second
        // header row.
        var index = page.FindAll("th .rz-column-title").ToList().FindIndex(title => title.TextContent == column);
        Act(page, () => page.FindAll("thead tr")[1].Children[index].QuerySelector("input").Change(filter));
        // Waiting until every row holds the filter text ensures the grid has applied the filter
        // before the export reads it.
        page.WaitForAssertion(() => Assert.All(Rows(page), row => Assert.Contains(filter, row)));
        // Clicking the header cell sorts by that column; the expected rows below are in ascending
        // order.
        Click(page, () => page.FindAll("th .rz-column-title")[index].ParentElement);
        Click(page, () => page.FindAll(".rz-menuitem").Single(menuItem => menuItem.TextContent == item));
        // The export item navigates the page, so NavigationManager.Uri is then the export address.
        return await context.Http.GetAsync(context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task CsvHoldsTheFilteredSortedRowsAndVisibleColumns()
    {
        using var context = new PageContext(factory);
        var type = await context.Post("TypeOfEvents", new { Name = "Volcano" });
        // Only "ash fall" and "ash cloud" pass the "ash" filter, and ascending sort puts "ash
        // cloud" first.
        foreach (var observation in new[] { "ash fall", "lava flow", "ash cloud" })
            await context.Post("Events", new { TypeOfEventId = type, Observation = observation });
        var page = context.Render<Events>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("lava flow")));

        var response = await Export(context, page, "Observation", "ash", "CSV");
        var lines = (await response.Content.ReadAsStringAsync()).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        Assert.Equal("text/csv", response.Content.Headers.ContentType.MediaType);
        Assert.Equal("Events.csv", response.Content.Headers.ContentDisposition.FileName.Trim('"'));
        Assert.Equal("TypeOfEventName,Observation,Lat,Lng,CreatedAt,CreatedBy", lines[0]);
        // Only the first two fields are compared because CreatedAt differs from run to run.
        Assert.Equal(new[] { "Volcano,ash cloud", "Volcano,ash fall" }, lines.Skip(1).Select(line => string.Join(",", line.Split(",").Take(2))));
    }

    [Fact]
    public async Task ExcelWorkbookHoldsTheFilteredSortedRowsAndVisibleColumns()
    {
        using var context = new PageContext(factory);
        var region = await context.Post("PoliDivs", new { Name = "Region", Code = "RG" });
        // "Village" fails the "Town" filter, and "Town A" must sort ahead of "Town B" although it
        // is posted last.
        foreach (var name in new[] { "Town B", "Village", "Town A" })
            await context.Post("PoliDivs", new { Name = name, Code = name.ToUpper(), ParentId = region });
        var page = context.Render<PoliDivs>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Village")));

        var response = await Export(context, page, "Name", "Town", "Excel");
        using var workbook = new XLWorkbook(await response.Content.ReadAsStreamAsync());
        // Five cells are read per row, one for each expected column. RowsUsed gives the header
        // plus only the rows the workbook holds.
        var rows = workbook.Worksheet(1).RowsUsed().Select(row => row.Cells(1, 5).Select(cell => cell.GetString()).ToArray()).ToArray();

        Assert.Equal("PoliDivs.xlsx", response.Content.Headers.ContentDisposition.FileName.Trim('"'));
        Assert.Equal(new[] { "PoliDiv1Code", "Name", "Code", "Lat", "Lng" }, rows[0]);
        // PoliDiv1Code holds the parent's code, RG, and the empty Lat and Lng cells read back as
        // empty strings.
        Assert.Equal(new[] { "RG", "Town A", "TOWN A", "", "" }, rows[1]);
        Assert.Equal(new[] { "RG", "Town B", "TOWN B", "", "" }, rows[2]);
        Assert.Equal(3, rows.Length);
    }

    [Fact]
    public async Task DataApiSetsAnswerTextCsv()
    {
        using var context = new PageContext(factory);
        // The name holds a comma, quotes and a newline. The expected CSV wraps the field in
        // quotes, doubles each inner quote and keeps the newline inside the field.
        await context.Post("Statuses", new { Name = "Pending, \"soon\"\nor later", Color = "amber" });
        await context.Post("Statuses", new { Name = "Done", Color = "green" });
        var request = new HttpRequestMessage(HttpMethod.Get, "odata/quasator/Statuses?$filter=Color ne 'green'&$select=Name,Color");
        // The Accept header alone asks for CSV; the URL is an ordinary OData query whose filter
        // drops Done.
        request.Headers.Accept.ParseAdd("text/csv");

        var response = await context.Http.SendAsync(request);

        Assert.Equal("text/csv", response.Content.Headers.ContentType.MediaType);
        Assert.Equal($"Name,Color{Environment.NewLine}\"Pending, \"\"soon\"\"\nor later\",amber{Environment.NewLine}", await response.Content.ReadAsStringAsync());
    }
}
