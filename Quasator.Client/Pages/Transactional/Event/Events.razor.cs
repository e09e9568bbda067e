/*
 * Blazor page that shows events on a Google map with type and status filters, and lists them in a
 * paged, filterable data grid. OnInitializedAsync loads the type and status lookups and builds a
 * marker for every event; the search button's OnClick rebuilds that same marker list from the
 * selected types and statuses and recenters the map. The grid pulls each page through
 * Grid0LoadData, which combines the free-text search with the grid's own filter. Add, edit and
 * delete open dialogs or call the service and then reload the grid, and ExportClick sends the
 * grid's current query to the CSV or Excel export. The markers list, the two selection lists, the
 * search text and the grid reference captured during rendering are the state these handlers share.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages.Transactional.Event
{
    /// <summary>
    /// The page is routed at /events, drawn inside MainLayout and needs an authorized user; its
    /// markup is built by hand in BuildRenderTree rather than from a template.
    /// </summary>
    [Microsoft.AspNetCore.Components.Route("/events")]
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(Quasator.Client.Layout.MainLayout))]
    public class Events : ComponentBase
    {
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
        /// Every read, delete and export on this page goes through this service: the lookups, the
        /// event lists for the map and the grid, DeleteEvent, and both exports.
        /// </summary>
        [Inject]
        public quasatorService quasatorService { get; set; }
        /// <summary>
        /// Holds the escaped free-text search that Grid0LoadData puts into the three contains()
        /// clauses; it is empty until the user types, so each contains matches everything.
        /// </summary>
        protected string search = "";

        private void OnMapClick(GoogleMapClickEventArgs args)
        {

        }

        /// <summary>
        /// Opens the read-only ShowEvent dialog for the clicked pin; the event id is recovered from
        /// the marker title, because a marker carries no other link back to its event.
        /// </summary>
        private async Task OnMarkerClick(RadzenGoogleMapMarker marker)
        {
            // Titles are built as "Id,TypeName", so a title of "42,Flood" gives 42; a title whose
            // first part is not a number makes long.Parse throw.
            var id = long.Parse(marker.Title.Split(",")[0]);

            // The dialog has an empty title and a fixed size, and cannot be dragged or resized;
            // the id is passed as the dialog's "Id" parameter.
            await DialogService.OpenAsync<ShowEvent>($"", new Dictionary<string, object>() { { "Id", id } },
                                                new DialogOptions()
                                                {
                                                    Width = "30%",
                                                    Height = "70%",
                                                    Draggable = false,
                                                    Resizable = false,
                                                });

        }

        /// <summary>
        /// Default black pin used by OnClick for an event whose type has no SVG of its own; it
        /// holds the same markup as the fallback in OnInitializedAsync.
        /// </summary>
        private string Label
        {
            get
            {

                return "<svg width=\"24\" height=\"32\" viewBox=\"0 0 24 32\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">\n<path d=\"M10.1003 0.0756569C5.57812 0.807465 1.96912 3.85979 0.561802 8.14431C0.180262 9.3077 0.0426568 10.0895 0.011383 11.3718C-0.0136361 12.2599 -0.00112654 12.604 0.0864402 13.0918C0.655624 16.2818 3.30139 21.0416 7.79857 26.9962C9.38728 29.0915 11.7516 32 11.8767 32C12.0018 32 14.5912 28.8101 16.0736 26.8398C20.5333 20.8978 23.104 16.2505 23.6669 13.0918C23.817 12.2537 23.7732 10.5587 23.5731 9.57665C22.6286 4.8543 19.0134 1.19526 14.291 0.188242C13.628 0.0443823 13.3528 0.0193636 12.0956 0.00685407C11.051 -0.0119102 10.5069 0.00685445 10.1003 0.0756569ZM13.0964 6.16155C15.3793 6.63065 17.2308 8.48207 17.6999 10.7651C18.3691 13.9925 16.2925 17.1512 13.0651 17.8142C12.2895 17.9768 11.0886 17.9455 10.3443 17.7391C8.18011 17.1512 6.49757 15.3748 6.05349 13.2044C5.36546 9.86437 7.59216 6.64942 11.001 6.08649C11.4451 6.01143 12.571 6.05522 13.0964 6.16155Z\" fill=\"black\"/>\n</svg>\n";
            }
        }
        protected async Task Search(ChangeEventArgs args)
        {
            // Quotes are doubled to stay inside the filter's string literals, e.g. O'Brien becomes
            // O''Brien; the service sends a double quote as a single one.
            search = $"{args.Value}".Replace("'", "''").Replace("\"", "\"\"");
            // Returns to the first page before reloading, so new search results are not shown from
            // a page index that may no longer exist; Reload makes the grid call Grid0LoadData
            // again with the new search text.
            await grid0.GoToPage(0);
            await grid0.Reload();
        }
        /// <summary>
        /// Current page of grid rows, filled by Grid0LoadData and passed to the grid as Data.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.Event> events;
        /// <summary>
        /// Lookup list for the type dropdown; its Id values are the ones stored in values and
        /// compared against TypeOfEventId.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.TypeOfEvent> typeOfEvents;
        /// <summary>
        /// Map zoom level: 10 at startup, and 15 after a search that finds at least one marker.
        /// </summary>
        private int zoom = 10;
        /// <summary>
        /// The same list instance is passed to the map as Data, so OnInitializedAsync and OnClick
        /// clear and fill it in place rather than replacing it.
        /// </summary>
        private IList<RadzenGoogleMapMarker> markers = new List<RadzenGoogleMapMarker>();
        /// <summary>
        /// Selected type ids, bound two-way to the type dropdown; it starts as an empty array, and
        /// the dropdown's ValueChanged replaces the whole reference.
        /// </summary>
        private IList<long> values = new long[] { };
        /// <summary>
        /// Selected status ids, bound two-way to the status dropdown in the same way as values.
        /// </summary>
        private IList<long> selStatuses = new long[] { };

        /// <summary>
        /// Map centre; OnClick moves it to the last marker found.
        /// </summary>
        private GoogleMapPosition initPos = new GoogleMapPosition { Lat = 18.238663862007634, Lng = -66.51282567810519 };
        protected IEnumerable<Quasator.Server.Models.quasator.Status> statuses;

        /// <summary>
        /// Set by the reference capture at the end of BuildRenderTree, so it is only available once
        /// the page has rendered; Search, the dialog handlers and ExportClick all work through it.
        /// </summary>
        protected RadzenDataGrid<Quasator.Server.Models.quasator.Event> grid0;
        /// <summary>
        /// Total row count from the last Grid0LoadData, which the grid's pager uses.
        /// </summary>
        protected int count;

        [Inject]
        protected SecurityService Security { get; set; }
        private bool isBusy;
        private bool showMadridMarker;
        private RadzenGoogleMap map;

        /// <summary>
        /// Loads the type and status lookups for the dropdowns, then every event, and builds one
        /// marker per event with no filter applied, so the map starts out showing all events.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var typeOfEventsResult = await quasatorService.GetTypeOfEvents();
            typeOfEvents = typeOfEventsResult.Value;

            var statusesResult = await quasatorService.GetStatuses();
            statuses = statusesResult.Value;

            // Status is expanded as well as TypeOfEvent because the pin colour comes from
            // Status.Color; the loop reads item.TypeOfEvent directly and relies on this expand to
            // fill it.
            var eventsResult = await quasatorService.GetEvents(expand: "TypeOfEvent,Status");
            var mapEvents = eventsResult.Value.AsODataEnumerable();
            foreach (var item in mapEvents)
            {
                // This is the exact quoted text searched for in the type's SVG; a fill written in
                // another form, such as #000 or without quotes, is not replaced.
                var bgcolor = "\"#000000\"";
                var svg =  "<svg width=\"24\" height=\"32\" viewBox=\"0 0 24 32\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">\n<path d=\"M10.1003 0.0756569C5.57812 0.807465 1.96912 3.85979 0.561802 8.14431C0.180262 9.3077 0.0426568 10.0895 0.011383 11.3718C-0.0136361 12.2599 -0.00112654 12.604 0.0864402 13.0918C0.655624 16.2818 3.30139 21.0416 7.79857 26.9962C9.38728 29.0915 11.7516 32 11.8767 32C12.0018 32 14.5912 28.8101 16.0736 26.8398C20.5333 20.8978 23.104 16.2505 23.6669 13.0918C23.817 12.2537 23.7732 10.5587 23.5731 9.57665C22.6286 4.8543 19.0134 1.19526 14.291 0.188242C13.628 0.0443823 13.3528 0.0193636 12.0956 0.00685407C11.051 -0.0119102 10.5069 0.00685445 10.1003 0.0756569ZM13.0964 6.16155C15.3793 6.63065 17.2308 8.48207 17.6999 10.7651C18.3691 13.9925 16.2925 17.1512 13.0651 17.8142C12.2895 17.9768 11.0886 17.9455 10.3443 17.7391C8.18011 17.1512 6.49757 15.3748 6.05349 13.2044C5.36546 9.86437 7.59216 6.64942 11.001 6.08649C11.4451 6.01143 12.571 6.05522 13.0964 6.16155Z\" fill=\"black\"/>\n</svg>\n";
                
                // Only types that have their own SVG get a status colour. The quoted black fill in
                // that SVG is replaced with Status.Color, kept in quotes so that a following "/>"
                // still closes the tag, and stays black for an event with no status. Otherwise the
                // default black pin above is used.
                if (item.TypeOfEvent.svg != null)
                {
                    svg = item.TypeOfEvent.svg.Replace(bgcolor, item.Status is null ? bgcolor : $"\"{item.Status.Color}\"");
                    
                }
                // An event with no Lat or Lng gets 0 for that coordinate through
                // GetValueOrDefault.
                markers.Add(new RadzenGoogleMapMarker
                {
                    
                    Title = $"{item.Id}" + "," + $"{item.TypeOfEvent.Name}",
                    Label = svg,
                    Position = new GoogleMapPosition { Lat = item.Lat.GetValueOrDefault(), Lng = item.Lng.GetValueOrDefault() }
                });

                
            }
            // Sets the centre and zoom back to the same values the field initializers give them.
            initPos = new GoogleMapPosition { Lat = 18.238663862007634, Lng = -66.51282567810519 };
            zoom = 10;

        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {


        }

        /// <summary>
        /// Called by the grid whenever it needs data: on first load, and on paging, sorting,
        /// filtering or Reload. It fetches one page that matches both the search text and the
        /// grid's filter.
        /// </summary>
        protected async Task Grid0LoadData(LoadDataArgs args)
        {
            try
            {

                // With search "ab" and no grid filter this sends (contains(CreatedBy,"ab") or
                // contains(UpdatedBy,"ab") or contains(Observation,"ab")) and true; a total count
                // is requested only when both Top and Skip are set.
                var result = await quasatorService.GetEvents(filter: $@"(contains(CreatedBy,""{search}"") or contains(UpdatedBy,""{search}"") or contains(Observation,""{search}"")) and {(string.IsNullOrEmpty(args.Filter) ? "true" : args.Filter)}", orderby: $"{args.OrderBy}", expand: "TypeOfEvent", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                events = result.Value.AsODataEnumerable();
                // count feeds the grid's pager; it only changes when the request succeeds.
                count = result.Count;
            }
            catch (System.Exception)
            {
                // After a failure the previous rows and count stay on screen; only this
                // notification reports the error.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load Events" });
            }
        }



        /// <summary>
        /// Opens the AddEvent dialog with no parameters and reloads the grid once it closes,
        /// whether or not anything was saved; the map markers are left as they are.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddEvent>("Add Event", null);
            await grid0.Reload();
        }

        /// <summary>
        /// Runs on a row double-click and passes the row's Id to EditEvent; after the dialog closes
        /// the grid reloads so that any edits show up.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.Event> args)
        {
            await DialogService.OpenAsync<EditEvent>("Edit Event", new Dictionary<string, object> { { "Id", args.Data.Id } });
            await grid0.Reload();
        }

        /// <summary>
        /// Deletes one event after the user confirms it, then reloads the grid; any exception from
        /// the confirm, the delete or the reload ends in an error notification.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, Quasator.Server.Models.quasator.Event _event)
        {
            try
            {
                // Confirm gives a nullable bool, so closing the dialog without choosing counts as
                // no, just like a No answer.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await quasatorService.DeleteEvent(id: _event.Id);
                    // A null result skips the reload, and the grid keeps showing the row.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete Event" });
            }
        }
        /// <summary>
        /// Exports whatever the grid currently shows. It uses the grid's own filter and sort but
        /// not the free-text search, and exports only the visible columns that have a Property, so
        /// the delete button column is left out.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // A null item or the "xlsx" item goes to Excel, and the "csv" item goes to CSV; any
            // other value exports nothing.
            if (args?.Value == "csv")
            {
                await quasatorService.ExportEventsToCSV(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "TypeOfEvent",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? $"{c.Property} as {c.Property.Replace(".", "")}" : c.Property))
                }, "Events");
            }

            // args is null when the main part of the split button is clicked rather than one of
            // its items, so that click also exports to Excel.
            if (args == null || args.Value == "xlsx")
            {
                await quasatorService.ExportEventsToExcel(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter) ? "true" : grid0.Query.Filter)}",
                    OrderBy = $"{grid0.Query.OrderBy}",
                    Expand = "TypeOfEvent",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? $"{c.Property} as {c.Property.Replace(".", "")}" : c.Property))
                }, "Events");
            }
        }
        /// <summary>
        /// Only "search" does any work: it refetches every event and rebuilds the markers for the
        /// selected types and statuses. Every call then waits two more seconds before it completes.
        /// </summary>
        private async Task OnClick(string text)
        {
            if (text == "search")
            {
                // isBusy is read by the search button's IsBusy attribute, so the render that
                // happens while this handler is awaiting shows the button in its busy state.
                isBusy = true;
                var eventsResult = await quasatorService.GetEvents(expand: "TypeOfEvent,Status");
                var mapEvents = eventsResult.Value.AsODataEnumerable();
                // The list is cleared here, after the fetch, so the old markers stay on the map
                // until new data has arrived.
                markers.Clear();
                foreach (var item in mapEvents)
                {
                    // An event is skipped only when neither its type nor its status is selected,
                    // so matching either list is enough. With both lists empty every event is
                    // skipped, and an event with no status is compared as status id 0.
                    if (!values.Contains(item.TypeOfEventId) && !selStatuses.Contains(item.StatusId.GetValueOrDefault()))
                    {
                        continue;
                    }
                    // As on the first load, the quoted black fill in the type's SVG is swapped for
                    // the quoted status colour, and stays black for an event with no status.
                    var bgcolor = "\"#000000\"";

                    var svg = item.TypeOfEvent.svg != null ? item.TypeOfEvent.svg.Replace(bgcolor, item.Status is null ? bgcolor : $"\"{item.Status.Color}\"") : Label;

                    markers.Add(new RadzenGoogleMapMarker
                    {
                        Title = $"{item.Id}" + "," + $"{item.TypeOfEvent.Name}",
                        Label = svg,
                        Position = new GoogleMapPosition { Lat = item.Lat.GetValueOrDefault(), Lng = item.Lng.GetValueOrDefault() }
                    });


                }
                // With no markers the centre and zoom stay where they were; otherwise the map
                // centres on the last marker added, so with three markers it moves to markers[2]
                // at zoom 15.
                if (markers.Count > 0)
                {
                    var last = markers[markers.Count() - 1];
                    initPos = last.Position;
                    zoom = 15;
                }

                // Keeps the busy state visible for at least half a second after the markers are
                // rebuilt.
                await Task.Delay(500);
                isBusy = false;
            }
            await Task.Delay(2000);
        }

        /// <summary>
        /// Builds the page by hand: the page title, a row of filters with the search button, the
        /// map, a header with the Export and Add buttons, the search box and the grid. Each
        /// sequence number is a fixed literal, different from every other one in this method;
        /// Blazor matches frames across renders by these numbers, so a new element needs a number
        /// that is not already in use.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title to Events.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Events")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
            {
                // This row holds the two multi-select dropdowns and the search button that drive
                // OnClick.
                page.OpenComponent<RadzenStack>(5);
                page.AddAttribute(6, "Orientation", Orientation.Horizontal);
                page.AddAttribute(7, "AlignItems", AlignItems.Center);
                page.AddAttribute(8, "JustifyContent", JustifyContent.Center);
                page.AddAttribute(9, "Gap", "0.5rem");
                page.AddAttribute(10, "class", "rz-p-sm-12");
                page.AddAttribute(11, "ChildContent", (RenderFragment)(filters =>
                {
                    // Multi-select dropdown of event types; because ValueProperty is Id, the
                    // selected values are type ids that OnClick compares with TypeOfEventId.
                    filters.OpenComponent<RadzenDropDown<IList<long>>>(12);
                    filters.AddAttribute(13, "Data", typeOfEvents);
                    filters.AddAttribute(14, "TextProperty", "Name");
                    filters.AddAttribute(15, "ValueProperty", "Id");
                    filters.AddAttribute(16, "Name", "DropDownMultipleChips");
                    filters.AddAttribute(17, "Multiple", true);
                    filters.AddAttribute(18, "AllowClear", true);
                    filters.AddAttribute(19, "Placeholder", "Select Type Of Events");
                    filters.AddAttribute(20, "Chips", true);
                    filters.AddAttribute(21, "Value", values);
                    // ValueChanged replaces values with the dropdown's new list; without it the
                    // selection would never reach OnClick.
                    filters.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<IList<long>>(this, value => values = value));
                    filters.AddAttribute(23, "ValueExpression", (Expression<Func<IList<long>>>)(() => values));
                    filters.CloseComponent();

                    // Multi-select dropdown of statuses, bound to selStatuses in the same way the
                    // type dropdown is bound to values.
                    filters.OpenComponent<RadzenDropDown<IList<long>>>(24);
                    filters.AddAttribute(25, "Data", statuses);
                    filters.AddAttribute(26, "TextProperty", "Name");
                    filters.AddAttribute(27, "ValueProperty", "Id");
                    filters.AddAttribute(28, "Name", "DropDownMultipleChips1");
                    filters.AddAttribute(29, "Multiple", true);
                    filters.AddAttribute(30, "AllowClear", true);
                    filters.AddAttribute(31, "Placeholder", "Select Statuses");
                    filters.AddAttribute(32, "Chips", true);
                    filters.AddAttribute(33, "Value", selStatuses);
                    filters.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<IList<long>>(this, value => selStatuses = value));
                    filters.AddAttribute(35, "ValueExpression", (Expression<Func<IList<long>>>)(() => selStatuses));
                    filters.CloseComponent();

                    // This button starts the map search; OnClick reads values and selStatuses as
                    // they are at the moment of the click.
                    filters.OpenComponent<RadzenButton>(36);
                    filters.AddAttribute(37, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnClick("search")));
                    filters.AddAttribute(38, "Icon", "search");
                    filters.AddAttribute(39, "ButtonStyle", ButtonStyle.Primary);
                    filters.AddAttribute(40, "Size", ButtonSize.Large);
                    filters.AddAttribute(41, "class", "rz-border-radius-10 rz-shadow-10");
                    filters.AddAttribute(42, "IsBusy", isBusy);
                    filters.CloseComponent();
                }));
                page.CloseComponent();

                // The map draws one pin per entry in markers, placed at its Position and drawn
                // from its Label SVG; Center and Zoom are read again on every render, so the
                // changes OnClick makes to them move the map.
                page.OpenComponent<RadzenGoogleMap>(43);
                page.AddAttribute(44, "Data", markers);
                page.AddAttribute(45, "ApiKey", "YOUR_GOOGLE_MAPS_API_KEY");
                page.AddAttribute(46, "MapId", "YOUR_GOOGLE_MAP_ID");
                page.AddAttribute(47, "Style", "height: 650px");
                page.AddAttribute(48, "Options", new Dictionary<string, object> { { "disableDoubleClickZoom", true } });
                // zoom is held as an int and converted to double here for the map's Zoom
                // parameter.
                page.AddAttribute(49, "Zoom", (double)zoom);
                page.AddAttribute(50, "Center", initPos);
                page.AddAttribute(51, "MapClick", EventCallback.Factory.Create<GoogleMapClickEventArgs>(this, OnMapClick));
                // A pin click goes to OnMarkerClick, which reads the event id back out of the
                // marker title.
                page.AddAttribute(52, "MarkerClick", EventCallback.Factory.Create<RadzenGoogleMapMarker>(this, OnMarkerClick));
                // Keeps a reference to the map component in map.
                page.AddComponentReferenceCapture(53, value => map = (RadzenGoogleMap)value);
                page.CloseComponent();

                // Below the map, the events grid that Search, Grid0LoadData, AddButtonClick,
                // EditRow, GridDeleteButtonClick and ExportClick work on.
                page.OpenComponent<RadzenRow>(54);
                page.AddAttribute(55, "AlignItems", AlignItems.Center);
                page.AddAttribute(56, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(57);
                    headerRow.AddAttribute(58, "Size", (int?)12);
                    headerRow.AddAttribute(59, "SizeMD", (int?)6);
                    headerRow.AddAttribute(60, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(61);
                        titleColumn.AddAttribute(62, "Text", "Events");
                        titleColumn.AddAttribute(63, "TextStyle", TextStyle.H3);
                        titleColumn.AddAttribute(64, "TagName", TagName.H1);
                        titleColumn.AddAttribute(65, "style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(66);
                    headerRow.AddAttribute(67, "Size", (int?)12);
                    headerRow.AddAttribute(68, "SizeMD", (int?)6);
                    headerRow.AddAttribute(69, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(70);
                        buttonColumn.AddAttribute(71, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddAttribute(72, "AlignItems", AlignItems.Center);
                        buttonColumn.AddAttribute(73, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddAttribute(74, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(75, "ChildContent", (RenderFragment)(buttons =>
                        {
                            // Split button whose main part and two items all go to ExportClick;
                            // the item's Value picks the file format.
                            buttons.OpenComponent<RadzenSplitButton>(76);
                            buttons.AddAttribute(77, "Icon", "get_app");
                            buttons.AddAttribute(78, "Text", "Export");
                            buttons.AddAttribute(79, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(80, "Variant", Variant.Flat);
                            buttons.AddAttribute(81, "Shade", Shade.Lighter);
                            buttons.AddAttribute(82, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(83);
                                items.AddAttribute(84, "Text", "Excel");
                                items.AddAttribute(85, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(86);
                                items.AddAttribute(87, "Text", "CSV");
                                items.AddAttribute(88, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(89);
                            buttons.AddAttribute(90, "Icon", "add_circle_outline");
                            buttons.AddAttribute(91, "Text", "Add");
                            buttons.AddAttribute(92, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(93, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                page.CloseComponent();

                // Each keystroke runs Search, which escapes the text and sends the grid back to
                // page one.
                page.OpenComponent<RadzenTextBox>(94);
                page.AddAttribute(95, "Placeholder", "Search ...");
                page.AddAttribute(96, "style", "display: block; width: 100%");
                page.AddAttribute(97, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                page.AddAttribute(98, "aria-label", "Search by all string columns");
                page.CloseComponent();

                // The grid asks Grid0LoadData for its rows, so events and count are the grid's
                // Data and Count; filtering, sorting and paging all end up in that call as
                // LoadDataArgs.
                page.OpenComponent<RadzenDataGrid<Quasator.Server.Models.quasator.Event>>(99);
                page.AddAttribute(100, "ColumnWidth", "200px");
                page.AddAttribute(101, "AllowFiltering", true);
                page.AddAttribute(102, "FilterMode", FilterMode.SimpleWithMenu);
                page.AddAttribute(103, "AllowPaging", true);
                page.AddAttribute(104, "AllowSorting", true);
                page.AddAttribute(105, "ShowPagingSummary", true);
                page.AddAttribute(106, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                page.AddAttribute(107, "Data", events);
                page.AddAttribute(108, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, Grid0LoadData));
                page.AddAttribute(109, "Count", count);
                // A double-click on a row opens the edit dialog through EditRow.
                page.AddAttribute(110, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.Event>>(this, EditRow));
                page.AddAttribute(111, "Columns", (RenderFragment)(columns =>
                {
                    // First of the data columns; the Property names also become the Select list in
                    // ExportClick, where the dotted TypeOfEvent.Name is sent as "TypeOfEvent.Name
                    // as TypeOfEventName".
                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(112);
                    // TypeOfEvent is loaded through the "TypeOfEvent" expand of Grid0LoadData.
                    columns.AddAttribute(113, "Property", "TypeOfEvent.Name");
                    columns.AddAttribute(114, "Title", "Type Of Event");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(115);
                    columns.AddAttribute(116, "Property", "Observation");
                    columns.AddAttribute(117, "Title", "Observation");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(118);
                    columns.AddAttribute(119, "Property", "Lat");
                    columns.AddAttribute(120, "Title", "Lat");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(121);
                    columns.AddAttribute(122, "Property", "Lng");
                    columns.AddAttribute(123, "Title", "Lng");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(124);
                    columns.AddAttribute(125, "Property", "CreatedAt");
                    columns.AddAttribute(126, "Title", "Created At");
                    columns.CloseComponent();

                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(127);
                    columns.AddAttribute(128, "Property", "CreatedBy");
                    columns.AddAttribute(129, "Title", "Created By");
                    columns.CloseComponent();

                    // Action column with no Property, so it gets no filter or sort and is left out
                    // of exports.
                    columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.quasator.Event>>(130);
                    columns.AddAttribute(131, "Filterable", false);
                    columns.AddAttribute(132, "Sortable", false);
                    columns.AddAttribute(133, "Width", "70px");
                    columns.AddAttribute(134, "TextAlign", TextAlign.Center);
                    columns.AddAttribute(135, "Template", (RenderFragment<Quasator.Server.Models.quasator.Event>)(_event => cell =>
                    {
                        cell.OpenComponent<RadzenButton>(136);
                        cell.AddAttribute(137, "ButtonStyle", ButtonStyle.Danger);
                        cell.AddAttribute(138, "Icon", "delete");
                        cell.AddAttribute(139, "Size", ButtonSize.Medium);
                        cell.AddAttribute(140, "Shade", Shade.Lighter);
                        cell.AddAttribute(141, "Variant", Variant.Flat);
                        // The lambda closes over this row's event, so each delete button deletes
                        // its own row.
                        cell.AddAttribute(142, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, _event)));
                        // Stops the button's click from propagating to the grid row.
                        cell.AddEventStopPropagationAttribute(143, "onclick", true);
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                // grid0 is set here, which is why grid0 has no value until the first render has
                // finished.
                page.AddComponentReferenceCapture(144, value => grid0 = (RadzenDataGrid<Quasator.Server.Models.quasator.Event>)value);
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
