/*
 * Edits one TypeOfAction record inside a dialog, looked up by Id. The record is fetched when the
 * component initializes, and the form binds to it. On submit the record is sent back with the same
 * Id. A 412 Precondition Failed response keeps the dialog open and locks editing until the user
 * reloads the record. Any other response closes the dialog.
 */
using Quasator.Server.Models.quasator;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net;

namespace Quasator.Client.Pages.Configuration.TypeOfAction
{
    [Authorize]
    [Layout(typeof(Client.Layout.MainLayout))]
    [Route ("/edit-type-of-action")]
    public partial class EditTypeOfAction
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
            /// Used for the initial load, the update and the reload, so all three act on the same
            /// record.
            /// </summary>
            [Parameter]
            public long Id {get; set;}
            protected bool errorVisible;
            protected Quasator.Server.Models.quasator.TypeOfAction typeOfAction;
            protected bool hasChanges = false;

            protected override async Task OnInitializedAsync()
            {
                typeOfAction = await quasatorService.GetTypeOfActionById(null, Id);
            }
            protected async System.Threading.Tasks.Task FormSubmit()
            {
                try
                {
                    var result = await quasatorService.UpdateTypeOfAction(Id, typeOfAction);
                    // A 412 leaves the local edits in place but sets the flags that block saving
                    // again without a reload.
                    if (result.StatusCode == HttpStatusCode.PreconditionFailed)
                    {
                        hasChanges = true;
                        canEdit = false;
                    }
                    else
                    {
                        // The caller gets back the edited object, not the server's response.
                        DialogService.Close(typeOfAction);
                    }
                }
                catch (Exception)
                {
                    // Any exception from the update leaves the dialog open and only shows the
                    // error.
                    errorVisible = true;
                }
            }

            protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
            {
                // Closing with null tells the caller nothing was saved.
                DialogService.Close(null);
            }

            [Inject]
            protected SecurityService Security { get; set; }
            protected bool canEdit = true;

            protected async System.Threading.Tasks.Task ReloadButtonClick(MouseEventArgs args)
            {
                hasChanges = false;
                canEdit = true;
                // Replaces the bound object, so any unsaved edits are lost.
                typeOfAction = await quasatorService.GetTypeOfActionById(null, Id);
            }
    }
}
