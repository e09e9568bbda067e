/*
 * Shows TypeOfEvent records in a paged, sortable and filterable Radzen grid, with a search box,
 * add and edit dialogs, per-row delete and CSV or Excel export. BuildRenderTree builds the markup
 * by hand: a header with the export and add buttons, then the search box, then the grid. The grid
 * asks for rows through Grid0LoadData, which joins the search field and the grid's own filter into
 * one filter string. It stores the resulting page and total count in fields that the next render
 * hands back to the grid. Add, edit and delete use grid0, captured during rendering, to reload
 * afterwards, and export reuses the grid's current query and visible columns.
 */
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Quasator.Server.Models.quasator;
using Quasator.Client;

namespace Quasator.Client.Pages.Configuration.TypeOfEvent
{
  /// <summary>
  /// Markup is built in code rather than Razor, so each builder sequence number must stay unique
  /// and fixed for Blazor's diffing to match elements between renders.
  /// </summary>
  [Authorize]
  [Layout(typeof(Quasator.Client.Layout.MainLayout))]
  [Route("/type-of-events")]
  public class TypeOfEvents : ComponentBase
  {

    /// <summary>
    /// Injected properties are filled in before any lifecycle method or handler runs, so every
    /// handler below can use them.
    /// </summary>
    [Inject]
    protected IJSRuntime JSRuntime { get; set; }

    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    protected DialogService DialogService { get; set; }

    [Inject]
    protected TooltipService TooltipService { get; set; }

    [Inject]
    protected ContextMenuService ContextMenuService { get; set; }

    [Inject]
    protected NotificationService NotificationService { get; set; }

    [Inject]
    public quasatorService quasatorService { get; set; }

    [Inject]
    protected SecurityService Security { get; set; }

    /// <summary>
    /// Grid0LoadData reads this on every load, so the search keeps applying across paging and
    /// sorting until the box changes.
    /// </summary>
    protected string search = "";
    protected async Task Search(ChangeEventArgs args)
    {
      // Formatting through interpolation turns a null value into an empty string, so the filter
      // never receives null.
      // Quotes are doubled to stay inside the filter's string literals, e.g. O'Brien becomes
      // O''Brien; the service sends a double quote as a single one.
      search = $"{args.Value}".Replace("'", "''").Replace("\"", "\"\"");

      // Going back to the first page makes the next load skip 0 rows. For example, from page 4 at
      // 10 rows per page the load would skip 30, which is past a search that matches only 12 rows.
      await grid0.GoToPage(0);

      // Reload makes the grid request data through its LoadData callback, Grid0LoadData, which
      // picks up the new search value.
      await grid0.Reload();
    }

    /// <summary>
    /// These hold the current page and the total number of matches; they reach the grid only
    /// through the Data and Count attributes on the next render.
    /// </summary>
    protected IEnumerable<Quasator.Server.Models.quasator.TypeOfEvent> typeOfEvents;
    /// <summary>
    /// Set by the reference capture in RenderGrid, so it is null until the grid has rendered once;
    /// handlers that use it depend on running after that.
    /// </summary>
    protected RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfEvent> grid0;
    protected int count;

    /// <summary>
    /// Called by the grid whenever it needs rows, on paging, sorting, column filtering or Reload,
    /// with args carrying its filter, order, top and skip.
    /// </summary>
    protected async Task Grid0LoadData(LoadDataArgs args)
    {
      try
      {
        // Search is matched in three string columns joined by or, then combined with the grid's
        // filter by and, using true when the grid has none. For example, search abc with no column
        // filter gives (contains(CreatedBy,"abc") or contains(UpdatedBy,"abc") or
        // contains(Name,"abc")) and true. A count is requested only when both top and skip are
        // present.
        var result = await quasatorService.GetTypeOfEvents(filter: $@"(contains(CreatedBy,""{search}"") or contains(UpdatedBy,""{search}"") or contains(Name,""{search}"")) and {(string.IsNullOrEmpty(args.Filter)? "true" : args.Filter)}", orderby: $"{args.OrderBy}", expand: null, top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null, select: null);
        typeOfEvents = result.Value.AsODataEnumerable();
        // The total across all pages, which the pager and paging summary use.
        count = result.Count;
      }
      catch (System.Exception)
      {
        // The exception is swallowed, and the rows and count from the previous load stay in place;
        // only the notification shows the failure.
        NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load TypeOfEvents" });
      }
    }

    protected async Task AddButtonClick(MouseEventArgs args)
    {
      // The dialog result is not read: the grid reloads after the dialog closes, whether or not a
      // record was added.
      await DialogService.OpenAsync<AddTypeOfEvent>("Add TypeOfEvent", null);
      await grid0.Reload();
    }

    protected async Task EditRow(DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.TypeOfEvent> args)
    {
      // Only the row's Id is passed, under the parameter name Id, so the dialog must load the
      // record itself. The grid reloads on close either way.
      await DialogService.OpenAsync<EditTypeOfEvent>("Edit TypeOfEvent", new Dictionary<string, object> { {"Id", args.Data.Id} });
      await grid0.Reload();
    }

    protected async Task GridDeleteButtonClick(MouseEventArgs args, Quasator.Server.Models.quasator.TypeOfEvent typeOfEvent)
    {
      try
      {
        // Confirm yields a nullable result, and comparing it with true treats a dismissed dialog
        // the same as a no.
        if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
        {
          var deleteResult = await quasatorService.DeleteTypeOfEvent(id:typeOfEvent.Id);
          // A null result leaves the grid unchanged and shows no message.
          if (deleteResult != null)
          {
            await grid0.Reload();
          }
        }
      }
      catch (Exception)
      {
        // Failures in the confirm, the delete call or the reload all end here.
        NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete TypeOfEvent" });
      }
    }

    /// <summary>
    /// The split button passes the chosen item, or null when its main part is clicked, and null
    /// falls through to the Excel branch below.
    /// </summary>
    protected async Task ExportClick(RadzenSplitButtonItem args)
    {
      if (args?.Value == "csv")
      {
        // Filter and order come from the grid's own Query and not from the search field. Select
        // keeps only visible columns that have a Property, so the delete column is dropped, and a
        // dotted path such as A.B becomes A.B as AB.
        await quasatorService.ExportTypeOfEventsToCSV(new Query
{
Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
OrderBy = $"{grid0.Query.OrderBy}",
Expand = "",
Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "TypeOfEvents");
      }

      // Runs for the Excel item and for a click on the main button; the query is built the same
      // way as for CSV.
      if (args == null || args.Value == "xlsx")
      {
        await quasatorService.ExportTypeOfEventsToExcel(new Query
{
Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
OrderBy = $"{grid0.Query.OrderBy}",
Expand = "",
Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "TypeOfEvents");
      }
    }

    /// <summary>
    /// Sequence numbers continue across the helpers: the title and stack take 0 to 5, RenderHeader
    /// 6 to 48, the search box 49 to 55 and RenderGrid 56 to 112. New elements need numbers that do
    /// not collide with these.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenComponent<PageTitle>(0);
      builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TypeOfEvents")));
      builder.CloseComponent();
      builder.AddMarkupContent(3, "\r\n");
      builder.OpenComponent<RadzenStack>(4);
      builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
      {
        RenderHeader(stack);
        stack.AddMarkupContent(49, "\r\n    ");
        stack.OpenComponent<RadzenTextBox>(50);
        stack.AddAttribute(51, "Placeholder", "Search ...");
        stack.AddAttribute(52, "style", "display: block; width: 100%");
        // Bound to oninput, so every keystroke escapes the text, goes back to the first page and
        // reloads the grid.
        stack.AddAttribute(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
        stack.AddAttribute(54, "aria-label", "Search by all string columns");
        stack.CloseComponent();
        stack.AddMarkupContent(55, "\r\n    ");
        RenderGrid(stack);
      }));
      builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
      builder.OpenComponent<RadzenRow>(6);
      builder.AddAttribute(7, "AlignItems", AlignItems.Center);
      builder.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
      {
        row.OpenComponent<RadzenColumn>(9);
        row.AddAttribute(10, "Size", (int?)12);
        row.AddAttribute(11, "SizeMD", (int?)6);
        row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
        {
          column.OpenComponent<RadzenText>(13);
          column.AddAttribute(14, "Text", "TypeOfEvents");
          column.AddAttribute(15, "TextStyle", TextStyle.H3);
          column.AddAttribute(16, "TagName", TagName.H1);
          column.AddAttribute(17, "style", "margin: 0");
          column.CloseComponent();
        }));
        row.CloseComponent();
        row.AddMarkupContent(18, "\r\n        ");
        row.OpenComponent<RadzenColumn>(19);
        row.AddAttribute(20, "Size", (int?)12);
        row.AddAttribute(21, "SizeMD", (int?)6);
        row.AddAttribute(22, "ChildContent", (RenderFragment)(column =>
        {
          column.OpenComponent<RadzenStack>(23);
          column.AddAttribute(24, "Orientation", Orientation.Horizontal);
          column.AddAttribute(25, "AlignItems", AlignItems.Center);
          column.AddAttribute(26, "JustifyContent", JustifyContent.End);
          column.AddAttribute(27, "Gap", "0.5rem");
          column.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
          {
            buttons.OpenComponent<RadzenSplitButton>(29);
            buttons.AddAttribute(30, "Icon", "get_app");
            buttons.AddAttribute(31, "Text", "Export");
            // The callback receives the clicked RadzenSplitButtonItem, whose Value, xlsx or csv,
            // selects the export branch.
            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
            buttons.AddAttribute(33, "Variant", Variant.Flat);
            buttons.AddAttribute(34, "Shade", Shade.Lighter);
            buttons.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
            {
              items.OpenComponent<RadzenSplitButtonItem>(36);
              items.AddAttribute(37, "Text", "Excel");
              items.AddAttribute(38, "Value", "xlsx");
              items.CloseComponent();
              items.AddMarkupContent(39, "\r\n                    ");
              items.OpenComponent<RadzenSplitButtonItem>(40);
              items.AddAttribute(41, "Text", "CSV");
              items.AddAttribute(42, "Value", "csv");
              items.CloseComponent();
            }));
            buttons.CloseComponent();
            buttons.AddMarkupContent(43, "\r\n                ");
            buttons.OpenComponent<RadzenButton>(44);
            buttons.AddAttribute(45, "Icon", "add_circle_outline");
            buttons.AddAttribute(46, "Text", "Add");
            buttons.AddAttribute(47, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
            buttons.AddAttribute(48, "Variant", Variant.Flat);
            buttons.CloseComponent();
          }));
          column.CloseComponent();
        }));
        row.CloseComponent();
      }));
      builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
      builder.OpenComponent<RadzenRow>(56);
      builder.AddAttribute(57, "ChildContent", (RenderFragment)(row =>
      {
        row.OpenComponent<RadzenColumn>(58);
        row.AddAttribute(59, "SizeMD", (int?)12);
        row.AddAttribute(60, "ChildContent", (RenderFragment)(column =>
        {
          column.OpenComponent<RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfEvent>>(61);
          column.AddAttribute(62, "ColumnWidth", "200px");
          column.AddAttribute(63, "AllowFiltering", true);
          column.AddAttribute(64, "FilterMode", FilterMode.SimpleWithMenu);
          column.AddAttribute(65, "AllowPaging", true);
          column.AddAttribute(66, "AllowSorting", true);
          column.AddAttribute(67, "ShowPagingSummary", true);
          column.AddAttribute(68, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
          // Data and Count take the field values at render time. After Grid0LoadData updates them
          // the component re-renders and passes the new values in.
          column.AddAttribute(69, "Data", typeOfEvents);
          column.AddAttribute(70, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, Grid0LoadData));
          column.AddAttribute(71, "Count", count);
          column.AddAttribute(72, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.TypeOfEvent>>(this, EditRow));
          column.AddAttribute(73, "Columns", (RenderFragment)(columns =>
          {
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(74);
            columns.AddAttribute(75, "Property", "Id");
            columns.AddAttribute(76, "Title", "Id");
            columns.CloseComponent();
            columns.AddMarkupContent(77, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(78);
            columns.AddAttribute(79, "Property", "CreatedAt");
            columns.AddAttribute(80, "Title", "Created At");
            columns.CloseComponent();
            columns.AddMarkupContent(81, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(82);
            columns.AddAttribute(83, "Property", "UpdatedAt");
            columns.AddAttribute(84, "Title", "Updated At");
            columns.CloseComponent();
            columns.AddMarkupContent(85, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(86);
            columns.AddAttribute(87, "Property", "CreatedBy");
            columns.AddAttribute(88, "Title", "Created By");
            columns.CloseComponent();
            columns.AddMarkupContent(89, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(90);
            columns.AddAttribute(91, "Property", "UpdatedBy");
            columns.AddAttribute(92, "Title", "Updated By");
            columns.CloseComponent();
            columns.AddMarkupContent(93, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(94);
            columns.AddAttribute(95, "Property", "Name");
            columns.AddAttribute(96, "Title", "Name");
            columns.CloseComponent();
            columns.AddMarkupContent(97, "\r\n                ");
            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfEvent>>(98);
            columns.AddAttribute(99, "Filterable", false);
            columns.AddAttribute(100, "Sortable", false);
            columns.AddAttribute(101, "Width", "70px");
            columns.AddAttribute(102, "TextAlign", TextAlign.Center);
            // The template runs once per row, and the lambda captures that row's typeOfEvent so
            // the delete handler gets the right record.
            columns.AddAttribute(103, "Template", (RenderFragment<Quasator.Server.Models.quasator.TypeOfEvent>)(typeOfEvent => cell =>
            {
              cell.OpenComponent<RadzenButton>(104);
              cell.AddAttribute(105, "ButtonStyle", ButtonStyle.Danger);
              cell.AddAttribute(106, "Icon", "delete");
              cell.AddAttribute(107, "Size", ButtonSize.Medium);
              cell.AddAttribute(108, "Shade", Shade.Lighter);
              cell.AddAttribute(109, "Variant", Variant.Flat);
              cell.AddAttribute(110, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, typeOfEvent)));
              // Stopping propagation of the click keeps it from bubbling from the delete button to
              // the surrounding grid row.
              cell.AddEventStopPropagationAttribute(111, "onclick", true);
              cell.CloseComponent();
            }));
            columns.CloseComponent();
          }));
          // Assigns grid0 once the grid component exists; handlers that call grid0 depend on this
          // having happened.
          column.AddComponentReferenceCapture(112, value => grid0 = (RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfEvent>)value);
          column.CloseComponent();
        }));
        row.CloseComponent();
      }));
      builder.CloseComponent();
    }
  }
}
