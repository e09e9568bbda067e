/*
 * Dialog page that creates one TypeOfEvent. OnInitializedAsync gives the form a fresh instance,
 * and FormSubmit sends it through quasatorService.CreateTypeOfEvent. On success the dialog closes
 * and returns that same object, while cancel closes with null, so the opener can tell the two
 * apart. A failure only raises errorVisible; the exception itself is discarded.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Radzen;

namespace Quasator.Client.Pages.Configuration.TypeOfEvent
{
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/add-type-of-event")]
    public partial class AddTypeOfEvent
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        public quasatorService quasatorService { get; set; }

        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.TypeOfEvent typeOfEvent;

        protected override async Task OnInitializedAsync()
        {
            // Each opening of the dialog starts from a new, empty record, so nothing carries over
            // from an earlier one.
            typeOfEvent = new Quasator.Server.Models.quasator.TypeOfEvent();
        }

        /// <summary>
        /// Closes with the new type once it is saved; on failure the dialog stays open with the alert.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await quasatorService.CreateTypeOfEvent(typeOfEvent);
                // Returns the saved object as the dialog result, unlike cancel, which returns
                // null.
                DialogService.Close(typeOfEvent);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
    }
}
