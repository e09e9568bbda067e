/*
 * Renders a fixed "Unauthorized" message page at /unauthorized inside MainLayout. BuildRenderTree
 * is the only logic: it places a large centred heading and a centred explanatory paragraph in one
 * full-width column of a single row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages;

[Layout(typeof(Quasator.Client.Layout.MainLayout))]
[Route("/unauthorized")]
public class Unauthorized : ComponentBase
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

    [Inject]
    protected SecurityService Security { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals for each source position, which is what the
    /// renderer's diffing relies on, so new elements need new unique numbers rather than renumbered
    /// ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenRow>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<RadzenColumn>(2);
            // Size 12 makes the column span the whole row, so the centred text is centred across
            // the full page width.
            row.AddComponentParameter(3, "Size", (int?)12);
            row.AddComponentParameter(4, "style", "margin-top: 5rem; margin-bottom: 5rem");
            row.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(6);
                column.AddComponentParameter(7, "Text", "Unauthorized");
                column.AddComponentParameter(8, "TextStyle", TextStyle.DisplayH1);
                // The heading's own margin is zeroed and replaced by a bottom gap that separates
                // it from the paragraph.
                column.AddComponentParameter(9, "style", "margin: 0; margin-bottom: 2rem");
                column.AddComponentParameter(10, "TextAlign", TextAlign.Center);
                column.CloseComponent();

                column.OpenComponent<RadzenText>(12);
                column.AddComponentParameter(13, "Text", "You are not authorized to view this page.");
                column.AddComponentParameter(14, "TextStyle", TextStyle.H6);
                column.AddComponentParameter(15, "style", "margin: 0");
                column.AddComponentParameter(16, "TextAlign", TextAlign.Center);
                column.AddComponentParameter(17, "TagName", TagName.P);
                column.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
