/*
 * Renders an authorized page that lists TypeOfAction records in a Radzen data grid with
 * server-side paging, sorting and column filtering, plus a free-text search box, Excel/CSV export,
 * add and edit dialogs, and a per-row delete button. The grid calls Grid0LoadData whenever it
 * needs rows. That method merges the `search` field with the grid's own filter, asks
 * quasatorService for one page, and stores the rows and total in `typeOfActions` and `count`,
 * which the grid reads on the next render. Search, add, edit and delete all finish by reloading
 * grid0, which leads back into Grid0LoadData. grid0 is only assigned once the grid has rendered.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Client;
using Quasator.Client.Layout;
using Quasator.Server.Models.quasator;

namespace Quasator.Client.Pages.Configuration.TypeOfAction
{
    /// <summary>
    /// Only authenticated users reach this page at /type-of-actions, and it is shown inside
    /// MainLayout.
    /// </summary>
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/type-of-actions")]
    public class TypeOfActions : ComponentBase
    {
        /// <summary>
        /// Holds the quote-escaped search text that Grid0LoadData puts into every contains()
        /// clause. It starts as the empty string, so the first load also sends contains(...,"") for
        /// each of the five fields.
        /// </summary>
        protected string search = "";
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

        /// <summary>
        /// Data access for TypeOfAction records: the paged query, delete, and both exports go
        /// through this service.
        /// </summary>
        [Inject]
        public quasatorService quasatorService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }


        /// <summary>
        /// Runs on every input event of the search box, not only on blur, so each keystroke causes
        /// a reload.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Quotes are doubled to stay inside the filter's string literals, e.g. O'Brien becomes
            // O''Brien; the service sends a double quote as a single one.
            search = $"{args.Value}".Replace("'", "''").Replace("\"", "\"\"");

            // Moves back to the first page before the reload, so a search typed while on a later
            // page does not ask for a skip past the end of a smaller result set.
            await grid0.GoToPage(0);

            await grid0.Reload();
        }

        /// <summary>
        /// The current page of rows, passed to the grid's Data attribute. It stays null until the
        /// first successful load.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.TypeOfAction> typeOfActions;

        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree. Handlers that call Reload or read
        /// Query on it depend on the grid having rendered at least once.
        /// </summary>
        protected RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfAction> grid0;
        /// <summary>
        /// Total matching records reported by the service, passed to the grid's Count attribute so
        /// the pager can compute the number of pages.
        /// </summary>
        protected int count;

        /// <summary>
        /// Invoked by the grid through its LoadData callback with the current page, sort and column
        /// filter. The method only fills the fields; the grid shows them on its next render.
        /// </summary>
        protected async System.Threading.Tasks.Task Grid0LoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // The filter is a set of OR'ed contains() tests over the five text fields, AND'ed
                // with the grid's filter, or with "true" when the grid has none. For example, with
                // search "ab" and no column filter it reads (contains(CreatedBy,"ab") or … or
                // contains(Name,"ab")) and true. A total count is requested only when both Top and
                // Skip are set, that is, when the grid is paging.
                var result = await quasatorService.GetTypeOfActions(filter: $@"(contains(CreatedBy,""{search}"") or contains(UpdatedBy,""{search}"") or contains(DeletedBy,""{search}"") or contains(ProcessedBy,""{search}"") or contains(Name,""{search}"")) and {(string.IsNullOrEmpty(args.Filter) ? "true" : args.Filter)}", orderby: $"{args.OrderBy}", expand: null, top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null, select: null);
                // AsODataEnumerable wraps the returned values for the grid; the rows themselves
                // are not changed.
                typeOfActions = result.Value.AsODataEnumerable();
                count = result.Count;
            }
            catch (System.Exception)
            {
                // On failure, typeOfActions and count keep their previous values, so the grid
                // keeps showing the last page it loaded.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load TypeOfActions" });
            }
        }

        /// <summary>
        /// Waits until the add dialog closes, however it was closed, and then reloads so that a
        /// newly saved record appears.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            // A null parameter dictionary means AddTypeOfAction gets no parameters.
            await DialogService.OpenAsync<AddTypeOfAction>("Add TypeOfAction", null);
            await grid0.Reload();
        }

        /// <summary>
        /// Opened by double-clicking a row. The dialog receives only the record's key, under the
        /// parameter name "Id", so that name must match a parameter declared on EditTypeOfAction.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.TypeOfAction> args)
        {
            await DialogService.OpenAsync<EditTypeOfAction>("Edit TypeOfAction", new Dictionary<string, object> { {"Id", args.Data.Id} });
            // Reloads after every close of the dialog, whether or not anything was saved.
            await grid0.Reload();
        }

        /// <summary>
        /// `typeOfAction` is the row whose button was clicked; the column template in
        /// BuildRenderTree captures it for each row.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, Quasator.Server.Models.quasator.TypeOfAction typeOfAction)
        {
            try
            {
                // Confirm returns a nullable bool. Comparing with true means that closing the
                // dialog without choosing counts the same as answering no.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await quasatorService.DeleteTypeOfAction(id:typeOfAction.Id);
                    // The grid reloads only when the service returns a result. A null result
                    // leaves the grid as it was, with no notification.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                // Catches failures from both the confirmation dialog and the delete call.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete TypeOfAction" });
            }
        }

        /// <summary>
        /// Handles the split button. Picking the CSV item gives "csv" and picking the Excel item
        /// gives "xlsx". A null item, which comes from clicking the button's main part, also runs
        /// the Excel branch.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Uses the grid's current Query filter and sort, not the `search` text, and "true"
                // when no filter is set. Select lists only visible columns that have a Property,
                // so the delete column is left out. A dotted property such as A.B is aliased as
                // "A.B as AB" to give a flat column name.
                await quasatorService.ExportTypeOfActionsToCSV(new Radzen.Query { Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", OrderBy = $"{grid0.Query.OrderBy}", Expand = "", Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property)) }, "TypeOfActions");
            }

            // This is a separate if, not an else, so a null item reaches it. A "csv" value never
            // matches it, so only one export runs per click.
            if (args == null || args.Value == "xlsx")
            {
                // Builds the same query as the CSV branch; only the service call and the output
                // format differ.
                await quasatorService.ExportTypeOfActionsToExcel(new Radzen.Query { Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}", OrderBy = $"{grid0.Query.OrderBy}", Expand = "", Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property)) }, "TypeOfActions");
            }
        }

        /// <summary>
        /// Builds the page by hand with RenderTreeBuilder. Each sequence number is a fixed
        /// constant, unique within this method, so the renderer can match elements between renders.
        /// Changing them or reusing one would break diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sets the browser tab title through the PageTitle component.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TypeOfActions")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                // The header row splits into two half-width columns from the medium breakpoint up
                // and stacks at full width below it.
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(8);
                    row.AddAttribute(9, "Size", (int?)12);
                    row.AddAttribute(10, "SizeMD", (int?)6);
                    row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenText>(12);
                        column.AddAttribute(13, "Text", "TypeOfActions");
                        column.AddAttribute(14, "TextStyle", TextStyle.H3);
                        column.AddAttribute(15, "TagName", TagName.H1);
                        column.AddAttribute(16, "style", "margin: 0");
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(17);
                    row.AddAttribute(18, "Size", (int?)12);
                    row.AddAttribute(19, "SizeMD", (int?)6);
                    row.AddAttribute(20, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(21);
                        column.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(23, "AlignItems", AlignItems.Center);
                        column.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        column.AddAttribute(25, "Gap", "0.5rem");
                        column.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddAttribute(28, "Icon", "get_app");
                            buttons.AddAttribute(29, "Text", "Export");
                            // The Click callback is bound to this component, so Blazor re-renders
                            // the page after ExportClick finishes.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(34);
                                items.AddAttribute(35, "Text", "Excel");
                                // These Value strings are the ones ExportClick compares against,
                                // so they must stay "xlsx" and "csv".
                                items.AddAttribute(36, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "CSV");
                                items.AddAttribute(39, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(40);
                            buttons.AddAttribute(41, "Icon", "add_circle_outline");
                            buttons.AddAttribute(42, "Text", "Add");
                            buttons.AddAttribute(43, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(44, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(45);
                stack.AddAttribute(46, "Placeholder", "Search ...");
                stack.AddAttribute(47, "style", "display: block; width: 100%");
                // Bound to oninput, so Search runs on every keystroke and receives the raw text
                // through ChangeEventArgs.Value.
                stack.AddAttribute(48, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(49, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(50);
                stack.AddAttribute(51, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(52);
                    row.AddAttribute(53, "SizeMD", (int?)12);
                    row.AddAttribute(54, "ChildContent", (RenderFragment)(column =>
                    {
                        // The grid runs in LoadData mode: paging, sorting and filtering go to
                        // Grid0LoadData rather than being done in memory.
                        column.OpenComponent<RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfAction>>(55);
                        column.AddAttribute(56, "ColumnWidth", "200px");
                        column.AddAttribute(57, "AllowFiltering", true);
                        column.AddAttribute(58, "FilterMode", FilterMode.SimpleWithMenu);
                        column.AddAttribute(59, "AllowPaging", true);
                        column.AddAttribute(60, "AllowSorting", true);
                        column.AddAttribute(61, "ShowPagingSummary", true);
                        column.AddAttribute(62, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Data and Count are read from the fields on each render. After
                        // Grid0LoadData updates them, the grid shows the new page once the
                        // component re-renders.
                        column.AddAttribute(63, "Data", typeOfActions);
                        column.AddAttribute(64, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, Grid0LoadData));
                        column.AddAttribute(65, "Count", count);
                        // Double-clicking a row opens the edit dialog for that record.
                        column.AddAttribute(66, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.TypeOfAction>>(this, EditRow));
                        column.AddAttribute(67, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(68);
                            columns.AddAttribute(69, "Property", "Id");
                            columns.AddAttribute(70, "Title", "Id");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(71);
                            columns.AddAttribute(72, "Property", "CreatedAt");
                            columns.AddAttribute(73, "Title", "Created At");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(74);
                            columns.AddAttribute(75, "Property", "UpdatedAt");
                            columns.AddAttribute(76, "Title", "Updated At");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(77);
                            columns.AddAttribute(78, "Property", "DeletedAt");
                            columns.AddAttribute(79, "Title", "Deleted At");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(80);
                            columns.AddAttribute(81, "Property", "ProcessedAt");
                            columns.AddAttribute(82, "Title", "Processed At");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(83);
                            columns.AddAttribute(84, "Property", "CreatedBy");
                            columns.AddAttribute(85, "Title", "Created By");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(86);
                            columns.AddAttribute(87, "Property", "UpdatedBy");
                            columns.AddAttribute(88, "Title", "Updated By");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(89);
                            columns.AddAttribute(90, "Property", "DeletedBy");
                            columns.AddAttribute(91, "Title", "Deleted By");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(92);
                            columns.AddAttribute(93, "Property", "ProcessedBy");
                            columns.AddAttribute(94, "Title", "Processed By");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(95);
                            columns.AddAttribute(96, "Property", "Name");
                            columns.AddAttribute(97, "Title", "Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.TypeOfAction>>(98);
                            // The action column has no Property, so filtering and sorting are
                            // turned off and the export's Select leaves it out.
                            columns.AddAttribute(99, "Filterable", false);
                            columns.AddAttribute(100, "Sortable", false);
                            columns.AddAttribute(101, "Width", "70px");
                            columns.AddAttribute(102, "TextAlign", TextAlign.Center);
                            // The template is called once per row, and each call captures that
                            // row's record for its delete button.
                            columns.AddAttribute(103, "Template", (RenderFragment<Quasator.Server.Models.quasator.TypeOfAction>)(typeOfAction => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(104);
                                cell.AddAttribute(105, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(106, "Icon", "delete");
                                cell.AddAttribute(107, "Size", ButtonSize.Medium);
                                cell.AddAttribute(108, "Shade", Shade.Lighter);
                                cell.AddAttribute(109, "Variant", Variant.Flat);
                                cell.AddAttribute(110, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, typeOfAction)));
                                // Stops the click from bubbling up to the grid row, so pressing
                                // delete does not also trigger the row's own click handling.
                                cell.AddEventStopPropagationAttribute(111, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid instance in grid0. This runs during rendering,
                        // so grid0 is null until the first render has completed.
                        column.AddComponentReferenceCapture(112, value => grid0 = (RadzenDataGrid<Quasator.Server.Models.quasator.TypeOfAction>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
