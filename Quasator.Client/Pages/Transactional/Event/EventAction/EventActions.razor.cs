/*
 * Grid of the actions that belong to one event. Load queries quasatorService with an OData filter
 * on EventId and expands TypeOfAction. Every add, edit or delete reloads the whole list
 * afterwards, so the grid mirrors the server. Edit passes the row's Id to the edit dialog. Delete
 * asks for confirmation first and reports a failure as a notification instead of throwing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;

namespace Quasator.Client.Pages.Transactional.Event.EventAction
{
    /// <summary>
    /// The actions of one event (ShowEvent's comments dialog): add, edit on row double-click, and
    /// delete.
    /// </summary>
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/event-actions")]
    public partial class EventActions
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public quasatorService quasatorService { get; set; }

        [Parameter]
        public long EventId { get; set; }

        protected IEnumerable<Quasator.Server.Models.quasator.EventAction> eventActions;

        protected override async Task OnInitializedAsync()
        {
            await Load();
        }

        protected async Task Load()
        {
            // The filter is built from the parameter, e.g. EventId 42 gives "EventId eq 42". The
            // expand brings each action's TypeOfAction along so the grid can show it.
            var result = await quasatorService.GetEventActions(filter: $"EventId eq {EventId}", expand: "TypeOfAction");
            // Replaces the previous collection with a fresh list, which the grid renders on the
            // next pass.
            eventActions = result.Value.ToList();
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // Reloads whether the dialog saved or was cancelled, because the dialog's result is
            // not inspected.
            await DialogService.OpenAsync<AddEventAction>("Add EventAction", null);
            await Load();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<Quasator.Server.Models.quasator.EventAction> args)
        {
            // Only the row's Id is passed; the edit dialog fetches the rest itself.
            await DialogService.OpenAsync<EditEventAction>("Edit EventAction", new Dictionary<string, object> { { "Id", args.Data.Id } });
            await Load();
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, Quasator.Server.Models.quasator.EventAction eventAction)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    // A null result skips the reload; a thrown error goes to the catch below and
                    // becomes a notification.
                    var deleteResult = await quasatorService.DeleteEventAction(id: eventAction.Id);
                    if (deleteResult != null)
                    {
                        await Load();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete EventAction" });
            }
        }
    }
}
