/*
 * Shows one event and lets the current user edit it, rate it and open its comments. On first load
 * the page fetches the event with its related records, the status and entity lists, the user's own
 * live actions on the event, and each attached file, whose bytes become base64 strings for
 * display. One click handler picks its branch from a text key. Every branch that completes then
 * reloads the user's actions and re-renders, reusing the actionsFilter string built at load time.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Server.Models;
using Quasator.Server.Models.quasator;
using Quasator.SharedUiComponents;

namespace Quasator.Client.Pages.Transactional.Event
{
    [Microsoft.AspNetCore.Components.Layout(typeof(global::Quasator.Client.Layout.MainLayout))]
    public partial class ShowEvent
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
        [Inject]
        protected SecurityService Security { get; set; }

        [Parameter]
        public long Id { get; set; }
        /// <summary>
        /// Loaded in OnInitializedAsync and replaced by a fresh fetch after each successful save.
        /// Save sends this same instance to the server, so whatever has been written into it before
        /// the call is what gets stored.
        /// </summary>
        private Quasator.Server.Models.quasator.Event _event;
        protected IEnumerable<Quasator.Server.Models.quasator.Status> statuses;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDivEntity> entities;
        private RadzenCarousel carousel;
        /// <summary>
        /// Set by the Edit key and cleared only after a successful Save.
        /// </summary>
        private bool isEditing = false;

        protected override async Task OnInitializedAsync()
        {
            // Limits actions to the current user's non-deleted actions of types 1 and 2 on this
            // event; with Id 5 the string begins "EventId eq 5 and". It is kept in a field so
            // OnClick reloads with the same filter.
            actionsFilter = $"EventId eq {Id} and CreatedBy eq '{Security.User.Id}' and DeletedAt eq null and (TypeOfActionId eq 1 or TypeOfActionId eq 2)";
            _event = await quasatorService.GetEventById(expand: "TypeOfEvent,Status,EventFiles,AspNetUser,PoliDivEntity1", id: Id);

            var resultstatuses = await quasatorService.GetStatuses();
            statuses = resultstatuses.Value;
            var resultentities = await quasatorService.GetPoliDivEntities();
            entities = resultentities.Value;
            var resultactions = await quasatorService.GetEventActions(actionsFilter);

            actions = resultactions.Value.ToList();

            // Files are fetched one request at a time, so imgs ends up in the same order as
            // EventFiles. ToList takes a copy to iterate while each item's File is assigned.
            foreach (var item in _event.EventFiles.ToList())
            {
                item.File = await quasatorService.GetFileById(expand: "", id: item.FileId);
                imgs.Add(Convert.ToBase64String(item.File.BlobFile));
            }
        }

        /// <summary>
        /// Base64 text of each attached file's bytes, filled at load.
        /// </summary>
        private List<string> imgs = new();
        /// <summary>
        /// Holds only the user's non-deleted actions, so a match in the thumb branches is a rating
        /// still in force.
        /// </summary>
        private List<Quasator.Server.Models.quasator.EventAction> actions = new();
        private string actionsFilter = "";

        /// <summary>
        /// A failed call leaves isEditing and the counts as they were at the failure point and
        /// shows an error message.
        /// </summary>
        private async void OnClick(string text)
        {
            // The handler is async void, so its caller has no task to observe an exception on.
            // Wrapping the whole body routes HTTP failures, including those raised by
            // EnsureSuccessStatusCode, to the notification below.
            try
            {
                switch (text)
                {
                    case ("Edit"):
                        isEditing = true;
                        break;

                    case ("Save"):
                        var result = await quasatorService.UpdateEvent(id: _event.Id, _event: _event);
                        if (result.IsSuccessStatusCode)
                        {
                            // Editing ends only once the update is stored, so the form stays open
                            // when the save fails.
                            isEditing = false;
                            actionsFilter = $"EventId eq {Id} and CreatedBy eq '{Security.User.Id}' and DeletedAt eq null and (TypeOfActionId eq 1 or TypeOfActionId eq 2)";
                            // Reloads the event so its related records reflect what the server now
                            // holds.
                            _event = await quasatorService.GetEventById(expand: "TypeOfEvent,Status,EventFiles,AspNetUser,PoliDivEntity1", id: Id);
                        }
                        else
                        {
                            // A refused save is reported below, as an unreachable server is.
                            result.EnsureSuccessStatusCode();
                        }
                        break;

                    case ("thumb_up"):
                        {
                            // Works as a toggle. An existing live thumbs-up is soft-deleted by
                            // stamping DeletedAt and DeletedBy, so a second click removes the
                            // rating; otherwise a new thumbs-up is created.
                            var update = actions.Where(x => x.TypeOfActionId == 2 && x.Thumbs == true).FirstOrDefault();

                            if (update != null)
                            {
                                update.DeletedAt = System.DateTime.Now;
                                update.DeletedBy = Security.User.Id;
                                (await quasatorService.UpdateEventAction(update.Id, update)).EnsureSuccessStatusCode();
                            }
                            else
                            {
                                await quasatorService.CreateEventAction(new Quasator.Server.Models.quasator.EventAction { EventId = _event.Id, TypeOfActionId = 2, Thumbs = true, CreatedBy = Security.User.Id });
                            }
                            break;
                        }
                    case ("thumb_down"):
                        {
                            // Thumbs != true also matches a null Thumbs, so such an action is
                            // treated as a thumbs-down here and is the one removed.
                            var update = actions.Where(x => x.TypeOfActionId == 2 && x.Thumbs != true).FirstOrDefault();

                            if (update != null)
                            {
                                update.DeletedAt = System.DateTime.Now;
                                update.DeletedBy = Security.User.Id;
                                (await quasatorService.UpdateEventAction(update.Id, update)).EnsureSuccessStatusCode();
                            }
                            else
                            {
                                await quasatorService.CreateEventAction(new Quasator.Server.Models.quasator.EventAction { EventId = _event.Id, TypeOfActionId = 2, Thumbs = false, CreatedBy = Security.User.Id });
                            }
                            break;
                        }
                    case ("comment"):
                        {
                            // Awaits until the dialog closes, so the reload below picks up actions
                            // added while it was open.
                            await DialogService.OpenAsync<global::Quasator.Client.Pages.Transactional.Event.EventAction.EventActions>("Comments", new Dictionary<string, object> { { "EventId", _event.Id } }, new DialogOptions { Width = "30%", Height = "50%", Draggable = false, Resizable = false });
                            break;
                        }
                    default:
                        break;
                }
                // Runs after every key, including Edit and unrecognised ones, so the list always
                // matches the server after a click.
                var resultactions = await quasatorService.GetEventActions(actionsFilter);
                actions = resultactions.Value.ToList();

                // Blazor re-renders only after the synchronous part of an async void handler, so
                // this call is what shows the results of the awaited requests.
                StateHasChanged();
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to save Event" });
            }
        }
    }
}
