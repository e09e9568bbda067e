/*
 * Edits one event action record inside a dialog. The record is fetched by Id when the component
 * initializes, and reload fetches it again. Five lookup loaders serve paged, server-filtered
 * option lists for the record's foreign keys. Each loader also resolves the record currently
 * referenced by that key, so it reads the shared eventAction field. Submitting sends the whole
 * entity back to the service. A 412 response keeps the dialog open with editing disabled until
 * ReloadButtonClick refetches the record and re-enables it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Client;
using Quasator.Client.Layout;
using Quasator.Server.Models.quasator;
using System.Text.Encodings.Web;

namespace Quasator.Client.Pages.Transactional.Event.EventAction
{
    [Layout(typeof(MainLayout))]
    public partial class EditEventAction : ComponentBase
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
        public quasatorService quasatorService { get; set; }
        /// <summary>
        /// Key of the edited record, used for the initial fetch, the update call and the reload.
        /// </summary>
        [Parameter]
        public long Id { get; set; }
        /// <summary>
        /// Set only when FormSubmit throws; nothing in this class clears it again.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Bound entity shared by every loader and by submit; ReloadButtonClick replaces the whole
        /// object.
        /// </summary>
        protected Quasator.Server.Models.quasator.EventAction eventAction;

        /// <summary>
        /// Each list field holds only the current page of options; its matching Count field holds
        /// the total the service reported, for paging.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.TypeOfAction> typeOfActionsForTypeOfActionId;

        protected IEnumerable<Quasator.Server.Models.quasator.Event> eventsForEventId;

        protected IEnumerable<Quasator.Server.Models.quasator.Status> statusesForStatusIdOld;

        protected IEnumerable<Quasator.Server.Models.quasator.Status> statusesForStatusId;

        protected IEnumerable<Quasator.Server.Models.quasator.File> filesForFileId;

        protected int typeOfActionsForTypeOfActionIdCount;

        /// <summary>
        /// Each Value field holds the related record that the event action currently points to,
        /// found by Id even when it is not on the loaded page.
        /// </summary>
        protected Quasator.Server.Models.quasator.TypeOfAction typeOfActionsForTypeOfActionIdValue;

        protected int eventsForEventIdCount;

        protected Quasator.Server.Models.quasator.Event eventsForEventIdValue;

        protected int statusesForStatusIdOldCount;

        protected Quasator.Server.Models.quasator.Status statusesForStatusIdOldValue;

        protected int statusesForStatusIdCount;

        protected Quasator.Server.Models.quasator.Status statusesForStatusIdValue;

        protected int filesForFileIdCount;

        protected Quasator.Server.Models.quasator.File filesForFileIdValue;

        /// <summary>
        /// Paired with canEdit: a 412 on submit sets hasChanges and clears canEdit, and reload
        /// reverses both.
        /// </summary>
        protected bool hasChanges = false;

        protected override async Task OnInitializedAsync()
        {
            // Runs before any loader can read eventAction; until it completes the field is null.
            eventAction = await quasatorService.GetEventActionById(id: Id);
        }

        protected async Task typeOfActionsForTypeOfActionIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Single quotes in the user filter are doubled to escape them inside the OData
                // string literal, so "O'Neil" becomes contains(Name, 'O''Neil'). An empty filter
                // yields contains(Name, ''). A count is requested only when both Top and Skip are
                // supplied.
                var typeOfActionsForTypeOfActionIdResult = await quasatorService.GetTypeOfActions(filter: $@"contains(Name, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                typeOfActionsForTypeOfActionId = typeOfActionsForTypeOfActionIdResult.Value.AsODataEnumerable();
                typeOfActionsForTypeOfActionIdCount = typeOfActionsForTypeOfActionIdResult.Count;

                // object.Equals with null also covers a nullable key that has no value. If
                // eventAction itself is still null, the property read throws and the catch below
                // reports it.
                if (!object.Equals(eventAction.TypeOfActionId, null))
                {
                    // A second query by exact Id so the selected item can be shown even when the
                    // paged, filtered list does not include it.
                    var i = await quasatorService.GetTypeOfActions(filter: $@"Id eq {eventAction.TypeOfActionId}");
                    // When no row matches, the previous Value is left unchanged rather than
                    // cleared.
                    if (i.Value.FirstOrDefault() != null)
                    {
                        typeOfActionsForTypeOfActionIdValue = i.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure ends here, whether in the list query, the Id lookup or a null
                // eventAction. Fields already assigned before the failure keep their new values.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load TypeOfAction" });
            }
        }

        protected async Task eventsForEventIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Same pattern as the type-of-action loader, with the text filter applied to the
                // Observation property.
                var eventsForEventIdResult = await quasatorService.GetEvents(filter: $@"contains(Observation, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                eventsForEventId = eventsForEventIdResult.Value.AsODataEnumerable();
                eventsForEventIdCount = eventsForEventIdResult.Count;

                if (!object.Equals(eventAction.EventId, null))
                {
                    var i = await quasatorService.GetEvents(filter: $@"Id eq {eventAction.EventId}");
                    if (i.Value.FirstOrDefault() != null)
                    {
                        eventsForEventIdValue = i.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load Event" });
            }
        }

        protected async Task statusesForStatusIdOldLoadData(LoadDataArgs args)
        {
            try
            {
                // Queries the same status set as statusesForStatusIdLoadData, filtered on Color.
                // Separate fields let each dropdown page on its own and resolve its own key,
                // StatusIdOld here.
                var statusesForStatusIdOldResult = await quasatorService.GetStatuses(filter: $@"contains(Color, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                statusesForStatusIdOld = statusesForStatusIdOldResult.Value.AsODataEnumerable();
                statusesForStatusIdOldCount = statusesForStatusIdOldResult.Count;

                if (!object.Equals(eventAction.StatusIdOld, null))
                {
                    var i = await quasatorService.GetStatuses(filter: $@"Id eq {eventAction.StatusIdOld}");
                    if (i.Value.FirstOrDefault() != null)
                    {
                        statusesForStatusIdOldValue = i.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load Status1" });
            }
        }

        protected async Task statusesForStatusIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Twin of the StatusIdOld loader, but it resolves the selected status from
                // StatusId.
                var statusesForStatusIdResult = await quasatorService.GetStatuses(filter: $@"contains(Color, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                statusesForStatusId = statusesForStatusIdResult.Value.AsODataEnumerable();
                statusesForStatusIdCount = statusesForStatusIdResult.Count;

                if (!object.Equals(eventAction.StatusId, null))
                {
                    var i = await quasatorService.GetStatuses(filter: $@"Id eq {eventAction.StatusId}");
                    if (i.Value.FirstOrDefault() != null)
                    {
                        statusesForStatusIdValue = i.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load Status" });
            }
        }

        protected async Task filesForFileIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Options are filtered by the HashCode text. The selected file is resolved from
                // FileId.
                var filesForFileIdResult = await quasatorService.GetFiles(filter: $@"contains(HashCode, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                filesForFileId = filesForFileIdResult.Value.AsODataEnumerable();
                filesForFileIdCount = filesForFileIdResult.Count;

                if (!object.Equals(eventAction.FileId, null))
                {
                    var i = await quasatorService.GetFiles(filter: $@"Id eq {eventAction.FileId}");
                    if (i.Value.FirstOrDefault() != null)
                    {
                        filesForFileIdValue = i.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load File" });
            }
        }

        protected async Task FormSubmit()
        {
            try
            {
                // Sends the full entity under the component's Id rather than only the changed
                // fields.
                var result = await quasatorService.UpdateEventAction(id: Id, eventAction: eventAction);
                // On 412 the dialog stays open, flags pending changes and disables editing. The
                // return skips the Close call below.
                if(result.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
                {
                    hasChanges = true;
                    canEdit = false;
                    return;
                }
                // Hands the edited entity back to whoever opened the dialog.
                DialogService.Close(eventAction);
            }
            catch (System.Exception)
            {
                // Any exception keeps the dialog open with the user's edits intact.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null tells the opener that nothing was saved.
            DialogService.Close(null);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Starts true; only a 412 on submit clears it, and only reload sets it back.
        /// </summary>
        protected bool canEdit = true;

        protected async Task ReloadButtonClick(MouseEventArgs args)
        {
            // Flags are reset before the fetch. The refetched object replaces eventAction, so
            // unsaved edits are discarded, while the resolved Value fields keep whatever the
            // loaders last found.
            hasChanges = false;
            canEdit = true;
            eventAction = await quasatorService.GetEventActionById(id: Id);
        }
    }
}
