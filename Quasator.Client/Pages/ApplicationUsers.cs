/*
 * A Blazor page, open only to authenticated users, that lists application users in a sortable,
 * filterable, paged grid and lets them be added, edited or deleted. The user list comes from
 * SecurityService.GetUsers when the page initializes and is fetched again after each add dialog,
 * edit dialog or confirmed delete. The markup is built by hand in BuildRenderTree with Radzen
 * components, whose button and row callbacks lead to AddClick, RowSelect and DeleteClick. A failed
 * delete sets error and errorVisible, which the danger alert above the grid reads on the next
 * render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Client.Layout;
using Quasator.Server.Models;

namespace Quasator.Client.Pages
{
    /// <summary>
    /// Only authenticated users can reach the route, and the page is rendered inside MainLayout.
    /// </summary>
    [Authorize]
    [Route("/application-users")]
    [Layout(typeof(MainLayout))]
    public class ApplicationUsers : ComponentBase
    {
        /// <summary>
        /// The framework fills these injected properties before OnInitializedAsync runs.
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
        protected SecurityService Security { get; set; }

        /// <summary>
        /// This stays null until the first GetUsers call completes. Each later load replaces the
        /// whole sequence, and the grid's Data parameter picks up the new reference on the next
        /// render.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.ApplicationUser> users;

        /// <summary>
        /// The grid's component reference capture assigns this while rendering, so it is null
        /// before the first render.
        /// </summary>
        protected RadzenDataGrid<Quasator.Server.Models.ApplicationUser> grid0;

        /// <summary>
        /// Only the alert reads these two fields, and only DeleteClick sets them.
        /// </summary>
        protected String error;
        protected bool errorVisible;

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once before this await finishes, so the first render passes a null
            // users to the grid.
            users = await Security.GetUsers();
        }

        protected async Task AddClick()
        {
            // OpenAsync completes only when the dialog closes. The list is then reloaded whether
            // the user saved a new user or cancelled.
            await DialogService.OpenAsync<AddApplicationUser>("Add Application User");

            users = await Security.GetUsers();
        }
        protected async Task RowSelect(Quasator.Server.Models.ApplicationUser user)
        {
            // The user's Id goes to the edit dialog as a component parameter named "Id". After the
            // dialog closes, the list is reloaded so the grid shows any changes.
            await DialogService.OpenAsync<EditApplicationUser>("Edit Application User",
                new Dictionary<string, object>() { { "Id", user.Id } });

            users = await Security.GetUsers();
        }

        protected async Task DeleteClick(Quasator.Server.Models.ApplicationUser user)
        {
            try
            {
                // Confirm returns a nullable bool, and comparing it with true treats a dialog
                // closed without a choice (null) the same as "no".
                if (await DialogService.Confirm("Are you sure you want to delete this user?") == true)
                {
                    // The Id is passed as an interpolated string, which turns a null Id into an
                    // empty string rather than null. The alert of an earlier failure is cleared
                    // first.
                    errorVisible = false;
                    await Security.DeleteUser($"{user.Id}");

                    // If DeleteUser or this reload throws, the catch block runs and users keeps
                    // its previous value.
                    users = await Security.GetUsers();
                }
            }
            catch (System.Exception ex)
            {
                // Both flags are set together because the alert renders only when errorVisible is
                // true and shows error as its body.
                errorVisible = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Every sequence number is a constant literal that rises through the method, including
        /// inside the nested fragments, and Blazor's diffing matches frames by these numbers. A new
        /// element therefore needs its own unused literal and must never get a computed or reused
        /// value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Users")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddComponentParameter(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    headerRow.AddComponentParameter(9, "Size", (int?)12);
                    headerRow.AddComponentParameter(10, "SizeMD", (int?)6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddComponentParameter(13, "Text", "Users");
                        titleColumn.AddComponentParameter(14, "TextStyle", TextStyle.H3);
                        titleColumn.AddComponentParameter(15, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(16, "style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddComponentParameter(18, "Size", (int?)12);
                    headerRow.AddComponentParameter(19, "SizeMD", (int?)6);
                    headerRow.AddAttribute(20, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(21);
                        buttonColumn.AddComponentParameter(22, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(23, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(24, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(25, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenButton>(27);
                            buttons.AddComponentParameter(28, "Icon", "add_circle_outline");
                            buttons.AddComponentParameter(29, "Text", "Add");
                            // Because the callback is created with this page as receiver, Blazor
                            // re-renders the page after AddClick's task completes. That re-render
                            // is what shows the reloaded users.
                            buttons.AddComponentParameter(30, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddClick));
                            buttons.AddComponentParameter(31, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(32);
                stack.AddAttribute(33, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(34);
                    gridRow.AddComponentParameter(35, "SizeMD", (int?)12);
                    gridRow.AddAttribute(36, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenAlert>(37);
                        gridColumn.AddComponentParameter(38, "Size", AlertSize.Large);
                        gridColumn.AddComponentParameter(39, "Shade", Shade.Light);
                        gridColumn.AddComponentParameter(40, "AlertStyle", AlertStyle.Danger);
                        gridColumn.AddComponentParameter(41, "Variant", Variant.Flat);
                        gridColumn.AddComponentParameter(42, "Title", "Cannot delete user");
                        // The alert's visibility is read at render time. After a failure it stays
                        // visible until the next confirmed delete clears errorVisible.
                        gridColumn.AddComponentParameter(43, "Visible", errorVisible);
                        gridColumn.AddAttribute(44, "ChildContent", (RenderFragment)(alert => alert.AddContent(45, error)));
                        gridColumn.CloseComponent();

                        gridColumn.OpenComponent<RadzenDataGrid<Quasator.Server.Models.ApplicationUser>>(46);
                        gridColumn.AddComponentParameter(47, "AllowFiltering", true);
                        gridColumn.AddComponentParameter(48, "AllowPaging", true);
                        gridColumn.AddComponentParameter(49, "ShowPagingSummary", true);
                        // These are the page sizes the user can choose from in the pager.
                        gridColumn.AddComponentParameter(50, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        gridColumn.AddComponentParameter(51, "AllowSorting", true);
                        // The grid receives whatever users references when this render runs, so
                        // each reassignment reaches the grid through the re-render that follows a
                        // handler.
                        gridColumn.AddComponentParameter(52, "Data", users);
                        // Selecting a row passes that row's ApplicationUser to RowSelect, which
                        // opens the edit dialog for it.
                        gridColumn.AddComponentParameter(53, "RowSelect", EventCallback.Factory.Create<Quasator.Server.Models.ApplicationUser>(this, RowSelect));
                        gridColumn.AddAttribute(54, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.ApplicationUser>>(55);
                            columns.AddComponentParameter(56, "Property", "UserName");
                            columns.AddComponentParameter(57, "Title", "User Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.ApplicationUser>>(58);
                            columns.AddComponentParameter(59, "Property", "Email");
                            columns.AddComponentParameter(60, "Title", "Email");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<Quasator.Server.Models.ApplicationUser>>(61);
                            columns.AddComponentParameter(62, "Filterable", false);
                            columns.AddComponentParameter(63, "Sortable", false);
                            columns.AddComponentParameter(64, "TextAlign", TextAlign.Center);
                            columns.AddComponentParameter(65, "Width", "70px");
                            // The grid calls this template once for each row with that row's user.
                            // The lambda captures that user, so each delete button passes its own
                            // row's user to DeleteClick.
                            columns.AddAttribute(66, "Template", (RenderFragment<Quasator.Server.Models.ApplicationUser>)(user => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(67);
                                cell.AddComponentParameter(68, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddComponentParameter(69, "Icon", "close");
                                cell.AddComponentParameter(70, "Size", ButtonSize.Small);
                                cell.AddComponentParameter(71, "Variant", Variant.Flat);
                                cell.AddComponentParameter(72, "Shade", Shade.Lighter);
                                cell.AddComponentParameter(73, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteClick(user)));
                                cell.AddEventStopPropagationAttribute(74, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // The capture runs when the grid instance is created and stores it in
                        // grid0.
                        gridColumn.AddComponentReferenceCapture(75, value => grid0 = (RadzenDataGrid<Quasator.Server.Models.ApplicationUser>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
