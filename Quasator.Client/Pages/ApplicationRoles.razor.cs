/*
 * Blazor page at /application-roles that lists roles from SecurityService in a Radzen data grid
 * and lets the user add or delete them. The role list is loaded in OnInitializedAsync and loaded
 * again after the add dialog closes and after a confirmed delete. BuildRenderTree builds the
 * markup by hand: a page title, a header row with the Add button, a danger alert for the last
 * delete error, and the grid. The fields roles, error and errorVisible are written by the handlers
 * and read by BuildRenderTree on the next render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;
using Quasator.Server.Models;


namespace Quasator.Client.Pages
{
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/application-roles")]
    public class ApplicationRoles : ComponentBase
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
        /// Null until GetRoles completes; Blazor can render once while OnInitializedAsync is still
        /// awaiting, so the grid's Data may be null on that first pass.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.ApplicationRole> roles;

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree once the grid exists, so it is still
        /// null during OnInitializedAsync and the first render.
        /// </summary>
        protected RadzenDataGrid<Quasator.Server.Models.ApplicationRole> grid0;

        protected override async Task OnInitializedAsync()
        {
            // Runs once per component instance; later refreshes happen only through AddClick and
            // DeleteClick.
            roles = await Security.GetRoles();
        }

        /// <summary>
        /// The dialog's result is not read, so the list is reloaded after every close, whether the
        /// user saved a role or cancelled.
        /// </summary>
        protected async Task AddClick()
        {
            await DialogService.OpenAsync<AddApplicationRole>("Add Application Role", null);
            roles = await Security.GetRoles();
        }

        /// <summary>
        /// Both fields feed the alert above the grid. errorVisible stays true until the next
        /// confirmed delete clears it, so an old message lingers through later renders.
        /// </summary>
        protected string error;
        protected bool errorVisible;

        protected async Task DeleteClick(Quasator.Server.Models.ApplicationRole role)
        {
            try
            {
                // Confirm yields a nullable bool; comparing with true treats a dismissed dialog
                // (null) the same as No.
                if (await DialogService.Confirm($"Are you sure you want to delete this role?", "Confirm", null) == true)
                {
                    // An Id of null is passed as an empty string, so DeleteRole always receives a
                    // non-null value; the list is reloaded only after a confirmed delete. The alert
                    // of an earlier failure is cleared first.
                    errorVisible = false;
                    await Security.DeleteRole(role.Id ?? "");
                    roles = await Security.GetRoles();
                }
            }
            catch (Exception ex)
            {
                // Reached on any exception from DeleteRole or the reload that follows it; roles
                // keeps its previous value, and the message shows under the "Cannot delete role"
                // title.
                errorVisible = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// The integer passed to each builder call is a sequence number that Blazor uses to match
        /// frames between renders. Each must stay a fixed constant at its call site and rise in
        /// source order within its builder. The skipped values are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // ChildContent of PageTitle sets the browser tab title, separate from the visible
            // heading built below.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Roles")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddComponentParameter(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<RadzenColumn>(9);
                    // Radzen columns use a 12-unit grid: Size 12 fills the row on narrow screens,
                    // and SizeMD 6 gives each header column half the row from the medium
                    // breakpoint up.
                    header.AddComponentParameter(10, "Size", (int?)12);
                    header.AddComponentParameter(11, "SizeMD", (int?)6);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddComponentParameter(14, "Text", "Roles");
                        titleColumn.AddComponentParameter(15, "TextStyle", TextStyle.H3);
                        titleColumn.AddComponentParameter(16, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(17, "style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    header.CloseComponent();

                    header.OpenComponent<RadzenColumn>(19);
                    header.AddComponentParameter(20, "Size", (int?)12);
                    header.AddComponentParameter(21, "SizeMD", (int?)6);
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddComponentParameter(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(25, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenButton>(29);
                            buttons.AddComponentParameter(30, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(31, "Text", "Add");
                            // Creating the callback with this as receiver makes the page re-render
                            // when AddClick finishes, so the reloaded roles reach the grid without
                            // an explicit StateHasChanged.
                            buttons.AddComponentParameter(32, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddClick));
                            buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(35);
                stack.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<RadzenColumn>(37);
                    content.AddComponentParameter(38, "SizeMD", (int?)12);
                    content.AddAttribute(39, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenAlert>(40);
                        column.AddComponentParameter(41, "Size", AlertSize.Large);
                        column.AddComponentParameter(42, "Shade", Shade.Light);
                        column.AddComponentParameter(43, "AlertStyle", AlertStyle.Danger);
                        column.AddComponentParameter(44, "Variant", Variant.Flat);
                        column.AddComponentParameter(45, "Title", "Cannot delete role");
                        // Read from the field on every render, so the alert shows or hides after
                        // DeleteClick returns and the event callback triggers a re-render.
                        column.AddComponentParameter(46, "Visible", errorVisible);
                        column.AddAttribute(47, "ChildContent", (RenderFragment)(alert => alert.AddContent(48, error)));
                        column.CloseComponent();

                        column.OpenComponent<RadzenDataGrid<Quasator.Server.Models.ApplicationRole>>(50);
                        column.AddComponentParameter(51, "AllowFiltering", true);
                        column.AddComponentParameter(52, "AllowPaging", true);
                        column.AddComponentParameter(53, "ShowPagingSummary", true);
                        // Choices offered in the pager's page-size selector.
                        column.AddComponentParameter(54, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        column.AddComponentParameter(55, "AllowSorting", true);
                        // AddClick and DeleteClick replace roles with a new collection rather than
                        // changing it in place; the grid receives the new reference on the next
                        // render.
                        column.AddComponentParameter(56, "Data", roles);
                        column.AddAttribute(57, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.ApplicationRole>>(58);
                            // The column binds by property name as a string, so renaming Name on
                            // ApplicationRole would not be caught by the compiler.
                            columns.AddComponentParameter(59, "Property", "Name");
                            columns.AddComponentParameter(60, "Title", "Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.ApplicationRole>>(62);
                            columns.AddComponentParameter(63, "Filterable", false);
                            columns.AddComponentParameter(64, "Sortable", false);
                            columns.AddComponentParameter(65, "TextAlign", TextAlign.Center);
                            columns.AddComponentParameter(66, "Width", "70px");
                            // The template runs once per row with that row's role, and the lambda
                            // below captures it, so each button deletes its own row's role.
                            columns.AddAttribute(67, "Template", (RenderFragment<Quasator.Server.Models.ApplicationRole>)(role => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(68);
                                cell.AddComponentParameter(69, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddComponentParameter(70, "Icon", "close");
                                cell.AddComponentParameter(71, "Size", ButtonSize.Small);
                                cell.AddComponentParameter(72, "Variant", Variant.Flat);
                                cell.AddComponentParameter(73, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(74, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteClick(role)));
                                // Stops the browser click from bubbling from the button to the
                                // enclosing grid row, so the row's own click handling does not
                                // also fire.
                                cell.AddEventStopPropagationAttribute(75, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Reference capture comes after all parameters of the grid and before
                        // CloseComponent, as the render tree builder requires.
                        column.AddComponentReferenceCapture(76, value => grid0 = (RadzenDataGrid<Quasator.Server.Models.ApplicationRole>)value);
                        column.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
