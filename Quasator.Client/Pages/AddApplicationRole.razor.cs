/*
 * Dialog page that creates a role: FormSubmit sends the bound role to SecurityService.CreateRole
 * and closes the dialog with no result on success, so whoever opened it must reload to see the new
 * role. Any exception, including the server's refusal text, sets error and errorVisible instead,
 * and the dialog stays open.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Radzen;
using Quasator.Server.Models;

namespace Quasator.Client.Pages
{
    [Authorize]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Route("/add-application-role")]
    public partial class AddApplicationRole
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Starts as an empty instance so the form has something to bind to before the user types.
        /// </summary>
        protected ApplicationRole role = new();

        protected string error;
        protected bool errorVisible;

        /// <summary>
        /// Closes once the role is created; a refusal stays in the dialog with the server's message.
        /// </summary>
        protected async Task FormSubmit(ApplicationRole role)
        {
            try
            {
                await Security.CreateRole(role);
                DialogService.Close(null);
            }
            catch (Exception ex)
            {
                errorVisible = true;
                // The message is the response body that SecurityService.Check put into the
                // exception, e.g. Identity's joined descriptions.
                error = ex.Message;
            }
        }

        protected async Task CancelClick()
        {
            DialogService.Close(null);
        }
    }
}
