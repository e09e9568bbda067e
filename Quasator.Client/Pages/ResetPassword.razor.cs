using Microsoft.AspNetCore.Components;
using Radzen;
using Quasator.Server.Models;

namespace Quasator.Client.Pages
{
    [Layout(typeof(Quasator.Client.Layout.LoginLayout))]
    [Route("/reset-password")]
    public partial class ResetPassword
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected ApplicationUser user = new();

        protected string error;
        protected bool errorVisible;

        /// <summary>
        /// Closes with true once the server has mailed a new password; an unknown e-mail stays in
        /// the dialog with the server's message.
        /// </summary>
        protected async Task FormSubmit(ApplicationUser user)
        {
            try
            {
                await Security.ResetPassword(user.Email);
                DialogService.Close(true);
            }
            catch (Exception ex)
            {
                errorVisible = true;
                error = ex.Message;
            }
        }

        protected async Task CancelClick()
        {
            DialogService.Close(null);
        }
    }
}
