using Microsoft.AspNetCore.Components;
using Radzen;
using Quasator.Server.Models;

namespace Quasator.Client.Pages
{
    [Layout(typeof(Quasator.Client.Layout.LoginLayout))]
    [Route("/register-application-user")]
    public partial class RegisterApplicationUser
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected ApplicationUser user = new();

        protected string error;
        protected bool errorVisible;

        /// <summary>
        /// Closes with true once the server has registered the account and mailed its confirmation
        /// link, so the login page can say so.
        /// </summary>
        protected async Task FormSubmit(ApplicationUser user)
        {
            try
            {
                await Security.Register(user.Email, user.Password);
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
