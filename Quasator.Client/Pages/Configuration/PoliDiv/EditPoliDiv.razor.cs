/*
 * Loads one PoliDiv by the Id parameter when the page initializes and binds it to an edit form
 * shown in a dialog. On submit it writes the record back and closes the dialog with it, and cancel
 * closes the dialog with null. The parent dropdown's loader fetches a filtered page of PoliDivs
 * and reads poliDiv.ParentId to preselect the parent, so it relies on initialization having loaded
 * poliDiv.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Client;
using Quasator.Client.Layout;
using Quasator.Server.Models.quasator;
using System.Linq.Expressions;

namespace Quasator.Client.Pages.Configuration.PoliDiv
{
    [Authorize]
    [Route("/edit-poli-div")]
    [Layout(typeof(MainLayout))]
    public partial class EditPoliDiv
    {
        /// <summary>
        /// Set to true when the update throws and not reset anywhere in this class.
        /// </summary>
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.PoliDiv poliDiv;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDiv> poliDivsForParentId;

        /// <summary>
        /// Total row count returned by the query; it is set even when no count was requested.
        /// </summary>
        protected int poliDivsForParentIdCount;
        protected Quasator.Server.Models.quasator.PoliDiv poliDivsForParentIdValue;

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

        [Parameter]
        public long Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Until this await finishes, poliDiv is null.
            poliDiv = await quasatorService.GetPoliDivById(id: Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task poliDivsForParentIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // The search text goes inside an OData string literal, so each single quote is
                // doubled; it matches Name, the property the dropdown shows, and an empty filter
                // becomes contains(Name, ''), which matches every row. A total count is requested
                // only when the grid pages with both Top and Skip.
                var result = await quasatorService.GetPoliDivs(filter: $@"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivsForParentId = result.Value.AsODataEnumerable();
                poliDivsForParentIdCount = result.Count;

                if (!object.Equals(poliDiv.ParentId, null))
                {
                    // A separate lookup is needed because the current page may not contain the
                    // parent. For example, ParentId 42 gives the filter "Id eq 42". If nothing
                    // matches, the previous selection is kept.
                    var valueResult = await quasatorService.GetPoliDivs(filter: $"Id eq {poliDiv.ParentId}");
                    var firstItem = valueResult.Value.FirstOrDefault();
                    if (firstItem != null)
                    {
                        poliDivsForParentIdValue = firstItem;
                    }
                }
            }
            catch (System.Exception)
            {
                // Reached by a failure in either query, so only the notification shows which load
                // failed.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load PoliDiv1" });
            }
        }
        protected async Task FormSubmit()
        {
            try
            {
                await quasatorService.UpdatePoliDiv(id: Id, poliDiv: poliDiv);
                // Returning the edited record lets the caller of the dialog tell a save apart from
                // a cancel.
                DialogService.Close(poliDiv);
            }
            catch (System.Exception)
            {
                // The dialog stays open so the user can retry.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result marks the dialog as cancelled.
            DialogService.Close(null);
        }
    }
}
