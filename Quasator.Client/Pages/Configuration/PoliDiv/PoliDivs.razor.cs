/*
 * Shows PoliDiv records in a Radzen grid that fetches each page from quasatorService as the user
 * pages, sorts, filters or types in the search box. Rows can be added, edited, deleted and
 * exported to Excel or CSV. Expanding a row loads its PoliDivEntity children into a nested grid
 * inside the row detail. State is shared through fields: search feeds each main-grid load, grid0
 * and PoliDivEntitiesDataGrid are set by reference captures during rendering, and poliDivChild
 * holds the expanded row that the nested grid and its buttons act on. Handlers that call Reload
 * need the first render to have captured the grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator;
using Quasator.Client;
using Quasator.Server.Models.quasator;

namespace Quasator.Client.Pages.Configuration.PoliDiv
{
    /// <summary>
    /// The page requires an authenticated user. Data access goes through quasatorService, and this
    /// page never calls HTTP directly.
    /// </summary>
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/poli-divs")]
    public class PoliDivs : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// OpenAsync is awaited and only completes when the dialog closes, so each reload that
        /// follows it sees the dialog's saved changes.
        /// </summary>
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        /// <summary>
        /// Shows the error messages raised in every catch block on this page. The exception itself
        /// is discarded, so only a fixed summary reaches the user.
        /// </summary>
        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public quasatorService quasatorService { get; set; }

        /// <summary>
        /// Holds the current page of rows from the last successful Grid0LoadData and is passed to
        /// the grid as Data on each render. It is null before the first load and keeps the previous
        /// page if a load fails.
        /// </summary>
        protected IEnumerable<global::Quasator.Server.Models.quasator.PoliDiv> poliDivs;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the first render
        /// finishes. Search, AddButtonClick, EditRow, GridDeleteButtonClick and ExportClick all
        /// dereference it.
        /// </summary>
        protected RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDiv> grid0;
        /// <summary>
        /// Total number of matching rows reported by the service, passed as the grid's Count so the
        /// pager can size itself. For example, 47 matches at page size 10 give 5 pages.
        /// </summary>
        protected int count;

        /// <summary>
        /// Starts empty, and contains(x,"") matches any value, so an empty search leaves the six
        /// search clauses with no effect.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Bound to the text box's oninput, so it runs on every keystroke and reloads the grid each
        /// time.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            // Quotes are doubled to stay inside the filter's string literals, e.g. O'Brien becomes
            // O''Brien; the service sends a double quote as a single one.
            search = $"{ args.Value }".Replace("'", "''").Replace("\"", "\"\"");

            // Returns to the first page before reloading, so a smaller result set is not requested
            // at an old offset. For example, staying on page 4 when only 3 rows now match would
            // show an empty page.
            await grid0.GoToPage(0);

            // Reload makes the grid call Grid0LoadData again, which reads the updated search
            // field.
            await grid0.Reload();
        }

        /// <summary>
        /// The grid calls this for every page, sort or filter change. The search clauses are ORed
        /// together and then ANDed with the grid's own column filter, with paging and sorting
        /// passed through from args.
        /// </summary>
        protected async System.Threading.Tasks.Task Grid0LoadData(LoadDataArgs args)
        {
            try
            {
                // For example, search "ab" with no column filter sends (contains(CreatedBy,"ab")
                // or … or contains(Code,"ab")) and true. The literal "true" keeps the expression
                // valid when the grid has no filter. Expanding PoliDiv1 supplies the data for the
                // "PoliDiv1.Code" column, and a total count is only requested when both Top and
                // Skip are set.
                var result = await quasatorService.GetPoliDivs(filter: $@"(contains(CreatedBy,""{search}"") or contains(UpdatedBy,""{search}"") or contains(DeletedBy,""{search}"") or contains(ProcessedBy,""{search}"") or contains(Name,""{search}"") or contains(Code,""{search}"")) and {(string.IsNullOrEmpty(args.Filter)? "true" : args.Filter)}", orderby: $"{args.OrderBy}", expand: "PoliDiv1", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                // The EventCallback created with this as receiver re-renders the component once
                // the handler completes, so the new page and count reach the grid through
                // BuildRenderTree.
                poliDivs = result.Value.AsODataEnumerable();
                count = result.Count;
            }
            catch (System.Exception)
            {
                // On failure poliDivs and count keep their previous values, so the grid goes on
                // showing the last successful page.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to load PoliDivs" });
            }
        }

        /// <summary>
        /// Reloads after the dialog closes whether or not a record was saved, which costs one extra
        /// query on cancel.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddPoliDiv>($"Add PoliDiv" , null);
            await grid0.Reload();
        }

        /// <summary>
        /// Bound to RowDoubleClick. Only the row's Id goes to the dialog, which loads the record
        /// itself.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<global::Quasator.Server.Models.quasator.PoliDiv> args)
        {
            await DialogService.OpenAsync<EditPoliDiv>("Edit PoliDiv", new Dictionary<string, object> {{"Id", args.Data.Id}, });
            await grid0.Reload();
        }

        /// <summary>
        /// Confirm returns a nullable bool, so comparing with true treats a dismissed dialog (null)
        /// the same as No. Any exception from the confirm, the delete or the reload is reported
        /// with the same delete-failure message.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, global::Quasator.Server.Models.quasator.PoliDiv poliDiv)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await quasatorService.DeletePoliDiv(id:poliDiv.Id);
                    // The grid is reloaded only when the service returned a result. A null result
                    // leaves the grid as it was.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete PoliDiv" });
            }
        }

        /// <summary>
        /// A RadzenSplitButton passes null args when its main part is clicked, and the chosen item
        /// when an item is clicked. That makes "csv" export CSV, while both null and "xlsx" export
        /// Excel. Both exports use the grid's current Query, so the column filter and sort order
        /// carry over.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Select lists visible columns that have a Property, which leaves out the delete
                // column. Dotted paths get a dot-free alias, e.g. "PoliDiv1.Code" becomes
                // "PoliDiv1.Code as PoliDiv1Code". An empty grid filter becomes "true", as in
                // Grid0LoadData.
                await quasatorService.ExportPoliDivsToCSV(new Query
{
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
    OrderBy = $"{grid0.Query.OrderBy}",
    Expand = "PoliDiv1",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "PoliDivs");
            }

            // The null test makes the split button's main click default to Excel. The csv and xlsx
            // branches are separate ifs, but one value can only match one of them.
            if (args == null || args.Value == "xlsx")
            {
                await quasatorService.ExportPoliDivsToExcel(new Query
{
    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
    OrderBy = $"{grid0.Query.OrderBy}",
    Expand = "PoliDiv1",
    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
}, "PoliDivs");
            }
        }
        /// <summary>
        /// The row most recently passed to GetChildData. The nested grid, its title and its Add
        /// button are hidden while it is null, and the child add, edit and delete handlers use it
        /// as the parent.
        /// </summary>
        protected global::Quasator.Server.Models.quasator.PoliDiv poliDivChild;
        protected global::Quasator.Server.Models.quasator.PoliDivEntity poliDivEntityPoliDivEntities;
        /// <summary>
        /// Runs on RowExpand and again after each child add, edit or delete. It sets poliDivChild
        /// before the awaited query, so the detail content knows its parent immediately. It then
        /// fetches children by parent Id, e.g. Id 7 gives "PoliDivId eq 7", and stores the list on
        /// the PoliDiv itself, where the nested grid's Data binding reads it.
        /// </summary>
        protected async System.Threading.Tasks.Task GetChildData(global::Quasator.Server.Models.quasator.PoliDiv args)
        {
            poliDivChild = args;
            // Expanding PoliDivEntity1 and PoliDiv fills the nested grid's "PoliDivEntity1.Name"
            // and "PoliDiv.Code" columns.
            var polidivEntitiesResult = await quasatorService.GetPoliDivEntities(filter: $@"PoliDivId eq {args.Id}",expand: "PoliDivEntity1,PoliDiv");
            // When the result is null, the row keeps whatever PoliDivEntities list it already had.
            if (polidivEntitiesResult != null)
            {
                args.PoliDivEntities = polidivEntitiesResult.Value.ToList();
            }
        }

        /// <summary>
        /// The list, total count and selected value for a PoliDivEntity lookup searched by Name.
        /// The loader below fills the list and count.
        /// </summary>
        protected IEnumerable<global::Quasator.Server.Models.quasator.PoliDivEntity> poliDivEntitiesForParentIdPoliDivEntities;
        protected int poliDivEntitiesForParentIdPoliDivEntitiesCount;
        protected global::Quasator.Server.Models.quasator.PoliDivEntity poliDivEntitiesForParentIdPoliDivEntitiesValue;
        /// <summary>
        /// args.Filter is the typed lookup text. Single quotes are doubled because it sits inside a
        /// single-quoted literal, e.g. d'Or gives contains(Name, 'd''Or'). An empty filter gives
        /// contains(Name, ''), which matches every row.
        /// </summary>
        protected async System.Threading.Tasks.Task poliDivEntitiesForParentIdPoliDivEntitiesLoadData(LoadDataArgs args)
        {
            try
            {
                var result = await quasatorService.GetPoliDivEntities(filter: $@"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivEntitiesForParentIdPoliDivEntities = result.Value.AsODataEnumerable();
                poliDivEntitiesForParentIdPoliDivEntitiesCount = result.Count;
            }
            catch (System.Exception)
            {
                // On failure the list and count keep their previous values.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to load PoliDivEntity1" });
            }
        }

        /// <summary>
        /// The list, total count and selected value for a PoliDiv lookup, filled by the loader
        /// below.
        /// </summary>
        protected IEnumerable<global::Quasator.Server.Models.quasator.PoliDiv> poliDivsForPoliDivIdPoliDivEntities;
        protected int poliDivsForPoliDivIdPoliDivEntitiesCount;
        protected global::Quasator.Server.Models.quasator.PoliDiv poliDivsForPoliDivIdPoliDivEntitiesValue;
        protected async System.Threading.Tasks.Task poliDivsForPoliDivIdPoliDivEntitiesLoadData(LoadDataArgs args)
        {
            try
            {
                // This lookup matches on Code rather than Name. For example, typed text A1 gives
                // contains(Code, 'A1'), with the same quote doubling as the loader above.
                var result = await quasatorService.GetPoliDivs(filter: $@"contains(Code, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivsForPoliDivIdPoliDivEntities = result.Value.AsODataEnumerable();
                poliDivsForPoliDivIdPoliDivEntitiesCount = result.Count;
            }
            catch (System.Exception)
            {
                // On failure the list and count keep their previous values.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to load PoliDiv" });
            }
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Set by the reference capture in the detail template, so it is null until a row has been
        /// expanded and rendered. With single expand mode it refers to the nested grid most
        /// recently rendered.
        /// </summary>
        protected RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDivEntity> PoliDivEntitiesDataGrid;

        /// <summary>
        /// Passes PoliDivId into the create dialog so the new entity is tied to this parent. After
        /// the dialog closes, the children are fetched first and the nested grid is reloaded
        /// second. The grid reads data.PoliDivEntities, which GetChildData replaces, so reloading
        /// first would show the old list.
        /// </summary>
        protected async System.Threading.Tasks.Task PoliDivEntitiesAddButtonClick(MouseEventArgs args, global::Quasator.Server.Models.quasator.PoliDiv data)
        {
            await DialogService.OpenAsync<CreatePoliDivEntity>("Add PoliDivEntities" , new Dictionary<string, object> { {"PoliDivId" , data.Id} });
            await GetChildData(data);
            await PoliDivEntitiesDataGrid.Reload();
        }

        /// <summary>
        /// Bound to the nested grid's RowDoubleClick. It refreshes the same way as the Add handler
        /// after the edit dialog closes.
        /// </summary>
        protected async System.Threading.Tasks.Task PoliDivEntitiesRowSelect(DataGridRowMouseEventArgs<global::Quasator.Server.Models.quasator.PoliDivEntity> args, global::Quasator.Server.Models.quasator.PoliDiv data)
        {
            await DialogService.OpenAsync<EditPoliDivEntity>("Edit PoliDivEntities", new Dictionary<string, object> {{"Id", args.Data.Id}});
            await GetChildData(data);
            await PoliDivEntitiesDataGrid.Reload();
        }

        /// <summary>
        /// The parent to refresh comes from poliDivChild rather than from a parameter. Children are
        /// fetched again whatever the delete returned, but the nested grid is reloaded only when
        /// the result is non-null.
        /// </summary>
        protected async System.Threading.Tasks.Task PoliDivEntitiesDeleteButtonClick(MouseEventArgs args, global::Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await quasatorService.DeletePoliDivEntity(id:poliDivEntity.Id);
                    await GetChildData(poliDivChild);
                    if (deleteResult != null)
                    {
                        await PoliDivEntitiesDataGrid.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete PoliDivEntity" });
            }
        }

        /// <summary>
        /// Builds the whole page in code. Each sequence number is a fixed literal for its call
        /// site, which lets Blazor's diffing match frames between renders. New calls need numbers
        /// of their own that keep increasing through the method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser document title to the page name.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "PoliDivs")));
            builder.CloseComponent();

            // The outer stack holds, in order, the header row, the search box and the row
            // containing the main grid.
            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", new RenderFragment(page =>
            {
                page.OpenComponent<RadzenRow>(6);
                page.AddComponentParameter(7, "AlignItems", AlignItems.Center);
                page.AddAttribute(8, "ChildContent", new RenderFragment(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(9);
                    headerRow.AddComponentParameter(10, "Size", (int?)12);
                    headerRow.AddComponentParameter(11, "SizeMD", (int?)6);
                    headerRow.AddAttribute(12, "ChildContent", new RenderFragment(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddComponentParameter(14, "Text", "PoliDivs");
                        titleColumn.AddComponentParameter(15, "TextStyle", TextStyle.H3);
                        titleColumn.AddComponentParameter(16, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(17, "style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(19);
                    headerRow.AddComponentParameter(20, "Size", (int?)12);
                    headerRow.AddComponentParameter(21, "SizeMD", (int?)6);
                    headerRow.AddAttribute(22, "ChildContent", new RenderFragment(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", new RenderFragment(buttons =>
                        {
                            // The split button sends both its main click and its item clicks to
                            // ExportClick, and an item's Value is what selects the format.
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddComponentParameter(30, "Icon", "get_app");
                            buttons.AddComponentParameter(31, "Text", "Export");
                            buttons.AddComponentParameter(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "ChildContent", new RenderFragment(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddComponentParameter(37, "Text", "Excel");
                                items.AddComponentParameter(38, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(40);
                                items.AddComponentParameter(41, "Text", "CSV");
                                items.AddComponentParameter(42, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(44);
                            buttons.AddComponentParameter(45, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(46, "Text", "Add");
                            // The Add button opens the create dialog through AddButtonClick, which
                            // then reloads the grid.
                            buttons.AddComponentParameter(47, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddComponentParameter(48, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                page.CloseComponent();

                page.OpenComponent<RadzenTextBox>(50);
                page.AddComponentParameter(51, "Placeholder", "Search ...");
                page.AddComponentParameter(52, "style", "display: block; width: 100%");
                // oninput fires per keystroke rather than on change, so every character typed
                // triggers Search and a server query.
                page.AddComponentParameter(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddComponentParameter(54, "aria-label", "Search by all string columns");
                page.CloseComponent();

                page.OpenComponent<RadzenRow>(56);
                page.AddAttribute(57, "ChildContent", new RenderFragment(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(58);
                    gridRow.AddComponentParameter(59, "SizeMD", (int?)12);
                    gridRow.AddAttribute(60, "ChildContent", new RenderFragment(gridColumn =>
                    {
                        // Setting LoadData makes the grid ask for each page through Grid0LoadData
                        // instead of paging Data itself. Data and Count come back through the
                        // fields on the next render.
                        gridColumn.OpenComponent<RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDiv>>(61);
                        gridColumn.AddComponentParameter(62, "ColumnWidth", "200px");
                        // Single expand mode collapses the previous detail when another row
                        // expands, which matches the single poliDivChild field shared by the
                        // detail content.
                        gridColumn.AddComponentParameter(63, "ExpandMode", DataGridExpandMode.Single);
                        gridColumn.AddComponentParameter(64, "AllowFiltering", true);
                        gridColumn.AddComponentParameter(65, "FilterMode", FilterMode.SimpleWithMenu);
                        gridColumn.AddComponentParameter(66, "AllowPaging", true);
                        gridColumn.AddComponentParameter(67, "AllowSorting", true);
                        gridColumn.AddComponentParameter(68, "ShowPagingSummary", true);
                        gridColumn.AddComponentParameter(69, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        gridColumn.AddComponentParameter(70, "Data", poliDivs);
                        gridColumn.AddComponentParameter(71, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, Grid0LoadData));
                        gridColumn.AddComponentParameter(72, "Count", count);
                        gridColumn.AddComponentParameter(73, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<global::Quasator.Server.Models.quasator.PoliDiv>>(this, EditRow));
                        // Expanding a row calls GetChildData with that row, which loads its
                        // children and sets it as the current parent.
                        gridColumn.AddComponentParameter(74, "RowExpand", EventCallback.Factory.Create<global::Quasator.Server.Models.quasator.PoliDiv>(this, GetChildData));
                        gridColumn.AddAttribute(75, "Columns", new RenderFragment(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(76);
                            // This dotted column only has data because the loads and exports
                            // expand PoliDiv1.
                            columns.AddComponentParameter(77, "Property", "PoliDiv1.Code");
                            columns.AddComponentParameter(78, "Title", "Poli Div1");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(80);
                            columns.AddComponentParameter(81, "Property", "Name");
                            columns.AddComponentParameter(82, "Title", "Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(84);
                            columns.AddComponentParameter(85, "Property", "Code");
                            columns.AddComponentParameter(86, "Title", "Code");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(88);
                            columns.AddComponentParameter(89, "Property", "Lat");
                            columns.AddComponentParameter(90, "Title", "Lat");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(92);
                            columns.AddComponentParameter(93, "Property", "Lng");
                            columns.AddComponentParameter(94, "Title", "Lng");
                            columns.CloseComponent();

                            // This column has no Property and cannot be filtered or sorted. That
                            // keeps it out of the grid's filter and sort and out of the export
                            // Select list.
                            columns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDiv>>(96);
                            columns.AddComponentParameter(97, "Filterable", false);
                            columns.AddComponentParameter(98, "Sortable", false);
                            columns.AddComponentParameter(99, "Width", "70px");
                            columns.AddComponentParameter(100, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(101, "Template", new RenderFragment<global::Quasator.Server.Models.quasator.PoliDiv>(poliDiv => deleteCell =>
                            {
                                deleteCell.OpenComponent<RadzenButton>(102);
                                deleteCell.AddComponentParameter(103, "ButtonStyle", ButtonStyle.Danger);
                                deleteCell.AddComponentParameter(104, "Icon", "delete");
                                deleteCell.AddComponentParameter(105, "Size", ButtonSize.Medium);
                                deleteCell.AddComponentParameter(106, "Shade", Shade.Lighter);
                                deleteCell.AddComponentParameter(107, "Variant", Variant.Flat);
                                // The lambda captures this row's poliDiv, so each button deletes
                                // its own record.
                                deleteCell.AddComponentParameter(108, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, poliDiv)));
                                // Stops the click from bubbling to the row element, so pressing
                                // delete does not also act as a click on the row.
                                deleteCell.AddEventStopPropagationAttribute(109, "onclick", true);
                                deleteCell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // The detail template reads poliDivChild, the row set by GetChildData,
                        // rather than the template's own poliDiv argument.
                        gridColumn.AddAttribute(110, "Template", new RenderFragment<global::Quasator.Server.Models.quasator.PoliDiv>(poliDiv => detail =>
                        {
                            detail.OpenComponent<RadzenStack>(111);
                            detail.AddComponentParameter(112, "Class", "rz-my-8");
                            detail.AddAttribute(113, "ChildContent", new RenderFragment(childStack =>
                            {
                                childStack.OpenComponent<RadzenRow>(114);
                                childStack.AddComponentParameter(115, "Gap", "0");
                                childStack.AddComponentParameter(116, "AlignItems", AlignItems.Center);
                                childStack.AddAttribute(117, "ChildContent", new RenderFragment(childHeader =>
                                {
                                    childHeader.OpenComponent<RadzenColumn>(118);
                                    childHeader.AddComponentParameter(119, "Size", (int?)12);
                                    childHeader.AddComponentParameter(120, "SizeMD", (int?)6);
                                    childHeader.AddAttribute(121, "ChildContent", new RenderFragment(childTitleColumn =>
                                    {
                                        childTitleColumn.OpenComponent<RadzenText>(122);
                                        // Hidden until GetChildData has set poliDivChild, as are
                                        // the Add button and the nested grid.
                                        childTitleColumn.AddComponentParameter(123, "Visible", poliDivChild != null);
                                        childTitleColumn.AddComponentParameter(124, "Text", "PoliDivEntities");
                                        childTitleColumn.AddComponentParameter(125, "TextStyle", TextStyle.H4);
                                        childTitleColumn.AddComponentParameter(126, "TagName", TagName.H2);
                                        childTitleColumn.AddComponentParameter(127, "style", "margin: 0");
                                        childTitleColumn.CloseComponent();
                                    }));
                                    childHeader.CloseComponent();

                                    childHeader.OpenComponent<RadzenColumn>(129);
                                    childHeader.AddComponentParameter(130, "Size", (int?)12);
                                    childHeader.AddComponentParameter(131, "SizeMD", (int?)6);
                                    childHeader.AddAttribute(132, "ChildContent", new RenderFragment(childButtonColumn =>
                                    {
                                        childButtonColumn.OpenComponent<RadzenStack>(133);
                                        childButtonColumn.AddComponentParameter(134, "Orientation", Orientation.Horizontal);
                                        childButtonColumn.AddComponentParameter(135, "AlignItems", AlignItems.Center);
                                        childButtonColumn.AddComponentParameter(136, "JustifyContent", JustifyContent.End);
                                        childButtonColumn.AddComponentParameter(137, "Gap", "0.5rem");
                                        childButtonColumn.AddAttribute(138, "ChildContent", new RenderFragment(childButtons =>
                                        {
                                            childButtons.OpenComponent<RadzenButton>(139);
                                            childButtons.AddComponentParameter(140, "Visible", poliDivChild != null);
                                            childButtons.AddComponentParameter(141, "Icon", "add_circle_outline");
                                            childButtons.AddComponentParameter(142, "Text", "Add");
                                            // poliDivChild is read when the click happens, so the
                                            // new child goes to the row that is currently
                                            // expanded.
                                            childButtons.AddComponentParameter(143, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => PoliDivEntitiesAddButtonClick(args, poliDivChild)));
                                            childButtons.CloseComponent();
                                        }));
                                        childButtonColumn.CloseComponent();
                                    }));
                                    childHeader.CloseComponent();
                                }));
                                childStack.CloseComponent();

                                // The nested grid has no LoadData, so it pages, sorts and filters
                                // in memory over the list GetChildData loaded.
                                childStack.OpenComponent<RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDivEntity>>(145);
                                childStack.AddComponentParameter(146, "ColumnWidth", "200px");
                                childStack.AddComponentParameter(147, "Visible", poliDivChild != null);
                                childStack.AddComponentParameter(148, "AllowFiltering", true);
                                childStack.AddComponentParameter(149, "FilterMode", FilterMode.SimpleWithMenu);
                                childStack.AddComponentParameter(150, "AllowPaging", true);
                                childStack.AddComponentParameter(151, "AllowSorting", true);
                                childStack.AddComponentParameter(152, "ShowPagingSummary", true);
                                childStack.AddComponentParameter(153, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                                // The null-conditional gives the grid null Data while no row has
                                // been expanded.
                                childStack.AddComponentParameter(154, "Data", poliDivChild?.PoliDivEntities);
                                // Double-clicking a child row opens its edit dialog, then
                                // refreshes the current parent's children.
                                childStack.AddComponentParameter(155, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<global::Quasator.Server.Models.quasator.PoliDivEntity>>(this, args => PoliDivEntitiesRowSelect(args, poliDivChild)));
                                childStack.AddAttribute(156, "Columns", new RenderFragment(childColumns =>
                                {
                                    childColumns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDivEntity>>(157);
                                    // Filled by the PoliDivEntity1 expansion in GetChildData.
                                    childColumns.AddComponentParameter(158, "Property", "PoliDivEntity1.Name");
                                    childColumns.AddComponentParameter(159, "Title", "Poli Div Entity1");
                                    childColumns.CloseComponent();

                                    childColumns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDivEntity>>(161);
                                    // Filled by the PoliDiv expansion in GetChildData.
                                    childColumns.AddComponentParameter(162, "Property", "PoliDiv.Code");
                                    childColumns.AddComponentParameter(163, "Title", "Poli Div");
                                    childColumns.CloseComponent();

                                    childColumns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDivEntity>>(165);
                                    childColumns.AddComponentParameter(166, "Property", "Name");
                                    childColumns.AddComponentParameter(167, "Title", "Name");
                                    childColumns.CloseComponent();

                                    childColumns.OpenComponent<RadzenDataGridColumn<global::Quasator.Server.Models.quasator.PoliDivEntity>>(169);
                                    childColumns.AddComponentParameter(170, "Filterable", false);
                                    childColumns.AddComponentParameter(171, "Sortable", false);
                                    childColumns.AddComponentParameter(172, "Width", "70px");
                                    childColumns.AddComponentParameter(173, "TextAlign", TextAlign.Center);
                                    childColumns.AddAttribute(174, "Template", new RenderFragment<global::Quasator.Server.Models.quasator.PoliDivEntity>(poliDivEntityChild => childDeleteCell =>
                                    {
                                        childDeleteCell.OpenComponent<RadzenButton>(175);
                                        childDeleteCell.AddComponentParameter(176, "ButtonStyle", ButtonStyle.Danger);
                                        childDeleteCell.AddComponentParameter(177, "Icon", "delete");
                                        childDeleteCell.AddComponentParameter(178, "Size", ButtonSize.Medium);
                                        childDeleteCell.AddComponentParameter(179, "Shade", Shade.Lighter);
                                        childDeleteCell.AddComponentParameter(180, "Variant", Variant.Flat);
                                        // Captures the row's entity, so each delete button removes
                                        // its own child record.
                                        childDeleteCell.AddComponentParameter(181, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => PoliDivEntitiesDeleteButtonClick(args, poliDivEntityChild)));
                                        // Keeps the delete click from reaching the child row's
                                        // element, as in the main grid.
                                        childDeleteCell.AddEventStopPropagationAttribute(182, "onclick", true);
                                        childDeleteCell.CloseComponent();
                                    }));
                                    childColumns.CloseComponent();
                                }));
                                // Stores the nested grid instance so the child handlers can call
                                // Reload on it.
                                childStack.AddComponentReferenceCapture(183, value => PoliDivEntitiesDataGrid = (RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDivEntity>)value);
                                childStack.CloseComponent();
                            }));
                            detail.CloseComponent();
                        }));
                        // This capture runs when the grid is first rendered, which is what sets
                        // grid0 before any user event can use it.
                        gridColumn.AddComponentReferenceCapture(184, value => grid0 = (RadzenDataGrid<global::Quasator.Server.Models.quasator.PoliDiv>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
