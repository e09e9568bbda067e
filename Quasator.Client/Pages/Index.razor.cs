/*
 * Shows a signed-in dashboard card with the total number of events and a half-donut chart of how
 * many events fall under each event type name. OnInitializedAsync loads the events, with their
 * TypeOfEvent included, into the events list. BuildRenderTree reads that list for both the counter
 * and the chart, and hands the grouped data to AddDonutSeries. After the first render, a separate
 * call loads the first two files and stores their contents as Base64 strings in photos, then asks
 * for a re-render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Server.Models.quasator;

namespace Quasator.Client.Pages
{
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/")]
    public class Index : ComponentBase
    {

        /// <summary>
        /// The event type is expanded in this query because BuildRenderTree groups by
        /// TypeOfEvent.Name. The result replaces events as a whole.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var res = await quasatorService.GetEvents(expand: "TypeOfEvent");
            events = res.Value.ToList();
        }

        RadzenCarousel carousel;
        /// <summary>
        /// Starts as an empty list so that any render before the load finishes shows a count of 0
        /// and an empty chart instead of failing on null.
        /// </summary>
        List<Event> events = [];
        List<Server.Models.quasator.File> imgs = [];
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
        protected SecurityService Security { get; set; }

        [Inject]
        protected quasatorService quasatorService { get; set; }
        
        List<string> photos = [];

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only once per component instance, on the first render, so the files are not
            // fetched again on later re-renders.
            if (firstRender)
            {
                var data = await quasatorService.GetFiles(top: 2);
                // Each file's bytes become one Base64 string. StateHasChanged is needed because
                // assigning a field after rendering does not trigger another render by itself.
                photos = data.Value.Select(x=>Convert.ToBase64String(x.BlobFile)).ToList();
                StateHasChanged();
            }
        }
        async void OnSeriesClick(SeriesClickEventArgs args)
        {
        }

        /// <summary>
        /// The sequence numbers are fixed per code location. The renderer uses them to match frames
        /// between renders, so each must stay constant and unique within its builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", (int?)12);
            builder.AddComponentParameter(2, "SizeMD", (int?)6);
            builder.AddComponentParameter(3, "SizeLG", (int?)6);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenCard>(5);
                column.AddComponentParameter(6, "Style", "position: relative;height: 300px");
                column.AddComponentParameter(7, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<RadzenText>(8);
                    card.AddComponentParameter(9, "TextStyle", TextStyle.H6);
                    card.AddComponentParameter(10, "ChildContent", (RenderFragment)(title => title.AddContent(11, "Eventos")));
                    card.CloseComponent();

                    card.OpenComponent<RadzenText>(12);
                    card.AddComponentParameter(13, "TextStyle", TextStyle.H2);
                    card.AddComponentParameter(14, "Class", "rz-color-success");
                    card.AddComponentParameter(15, "Style", "position: absolute; right: 1.5rem; top: 1rem;");
                    // Formats with group separators from the current culture, so 1234 events
                    // display as "1,234" under an English culture.
                    card.AddComponentParameter(16, "ChildContent", (RenderFragment)(total => total.AddContent(17, events.Count().ToString("N0"))));
                    card.CloseComponent();

                    card.OpenComponent<RadzenStack>(18);
                    card.AddComponentParameter(19, "Style", "width: 100%; max-width: 600px;");
                    card.AddComponentParameter(20, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<RadzenChart>(21);
                        // Groups by type name into anonymous objects whose member names must match
                        // the property names given in AddDonutSeries. For example, events of types
                        // A, A, B give [{A, 2}, {B, 1}].
                        stack.AddComponentParameter(22, "ChildContent", (RenderFragment)(chart =>
                            AddDonutSeries(chart, events.GroupBy(x => x.TypeOfEvent.Name).Select(x => new { Descripcion = x.Key, Valor = x.Count() }).ToArray())));
                        stack.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic so the anonymous element type can be inferred from the call and used to close
        /// RadzenDonutSeries&lt;TItem&gt;. Category and value are bound by property name strings
        /// and are not checked when compiling.
        /// </summary>
        void AddDonutSeries<TItem>(RenderTreeBuilder builder, IEnumerable<TItem> data)
        {
            builder.OpenComponent<RadzenDonutSeries<TItem>>(30);
            builder.AddComponentParameter(31, "Data", data);
            builder.AddComponentParameter(32, "CategoryProperty", "Descripcion");
            builder.AddComponentParameter(33, "ValueProperty", "Valor");
            // A 180-degree start with a 180-degree sweep draws a half ring instead of a full
            // donut.
            builder.AddComponentParameter(34, "StartAngle", 180d);
            builder.AddComponentParameter(35, "TotalAngle", 180d);
            builder.AddComponentParameter(36, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<RadzenSeriesDataLabels>(37);
                series.AddComponentParameter(38, "Visible", true);
                series.CloseComponent();
            }));
            builder.AddComponentParameter(39, "TitleTemplate", (RenderFragment)(title =>
            {
                title.OpenElement(40, "div");
                title.AddAttribute(41, "class", "rz-donut-content");
                title.OpenElement(42, "div");
                // The centre label shows the total event count, not the sum of the data passed in,
                // though both are equal for grouped data.
                title.AddContent(43, events.Count().ToString("N0"));
                title.CloseElement();
                title.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
