/*
 * A Blazor page, shown through the Radzen dialog service, that loads one Event by its Id
 * parameter, lets the user edit it with a paged, searchable list of event types, and saves it
 * through quasatorService. A save whose response is anything other than 412 Precondition Failed
 * closes the dialog and hands back the edited event. A 412 response instead locks editing until
 * the reload button fetches the server's current copy. Exceptions while saving set errorVisible,
 * and exceptions while loading event types raise an error notification.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Net;
using System.Threading.Tasks;
using System.Linq;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Server.Models.quasator;
using System.Net.Http;
using Quasator.Client;

namespace Quasator.Client.Pages.Transactional.Event
{
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/edit-event")]
    public partial class EditEvent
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
        /// Used both to load the event and as the key for the update, so both calls target the same
        /// record.
        /// </summary>
        [Parameter]
        public long Id { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

                protected bool errorVisible;
                protected Quasator.Server.Models.quasator.Event _event;

        protected IEnumerable<Quasator.Server.Models.quasator.TypeOfEvent> typeOfEventsForTypeOfEventId;

        protected int typeOfEventsForTypeOfEventIdCount;
        protected Quasator.Server.Models.quasator.TypeOfEvent typeOfEventsForTypeOfEventIdValue;
        /// <summary>
        /// hasChanges and canEdit change together: the 412 branch of FormSubmit sets them to true
        /// and false, and ReloadButtonClick puts them back to false and true.
        /// </summary>
        protected bool hasChanges = false;
        
        protected bool canEdit = true;

        protected override async Task OnInitializedAsync()
        {
            _event = await quasatorService.GetEventById(expand:null, id:Id);
        }
        protected async Task typeOfEventsForTypeOfEventIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // The filter is an OData contains expression, and single quotes are doubled so
                // that, for example, O'Neil becomes 'O''Neil' inside the literal. An empty filter
                // gives contains(Name, ''). A total count is requested only when both Top and Skip
                // are given.
                var quasatorServiceGetTypeOfEventsResult = await quasatorService.GetTypeOfEvents(filter:$"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby:$"{args.OrderBy}", expand:null, top:args.Top, skip:args.Skip, count:args.Top != null && args.Skip != null, select:null, format:null);
                typeOfEventsForTypeOfEventId = quasatorServiceGetTypeOfEventsResult.Value.AsODataEnumerable();
                typeOfEventsForTypeOfEventIdCount = quasatorServiceGetTypeOfEventsResult.Count;

                // This lookup is separate from the page loaded above, so the currently assigned
                // type is fetched by its id even when it is not on the current page.
                if (!object.Equals(_event.TypeOfEventId, null))
                {
                    var quasatorServiceGetTypeOfEventsResult1 = await quasatorService.GetTypeOfEvents(filter:$"Id eq {_event.TypeOfEventId}", expand:null, select:null, top:null, skip:null, count:null, orderby:null, format:null);
                    var firstItem = quasatorServiceGetTypeOfEventsResult1.Value.FirstOrDefault();
                    // When no type matches the id, the previously selected value is kept.
                    if (firstItem != null)
                    {
                        typeOfEventsForTypeOfEventIdValue = firstItem;
                    }
            }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to load TypeOfEvent" });
            }
        }
        protected async Task FormSubmit()
        {
            try
            {
                var result = await quasatorService.UpdateEvent(id:Id, _event:_event);
                // 412 means the server's precondition check on the update failed, so the dialog
                // stays open and editing is disabled.
                if (result.StatusCode != HttpStatusCode.PreconditionFailed)
                    DialogService.Close(_event);
                else {
                    hasChanges = true;
                    canEdit = false;
                }
                
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null rather than an event lets the caller tell a cancel apart from a
            // successful save.
            DialogService.Close(null);
        }
    
        protected async Task ReloadButtonClick(MouseEventArgs args)
        {
            hasChanges = false;
            canEdit = true;
            // Fetching the event again replaces the local copy, which discards any unsaved edits.
            _event = await quasatorService.GetEventById(expand:null, id:Id);
        }
    }
}
