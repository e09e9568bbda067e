/*
 * Renders the login page: an error alert, an info alert and a Radzen login form that posts to the
 * server's account/login endpoint. On initialization, error, info and redirectUrl are read from
 * the current URL's query string, and each alert is shown only when its message is non-empty. The
 * form's register and reset-password links open dialogs. When a dialog closes with true, the info
 * message is replaced and the info alert is shown. The fields set by these methods are the state
 * BuildRenderTree reads when it draws the alerts and the form action.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
using Quasator.Client.Pages;
using System.Net.Http.Json;

namespace Quasator.Client.Pages
{
    [Layout(typeof(Quasator.Client.Layout.LoginLayout))]
    [Route("/login")]
    public class Login : ComponentBase
    {
        /// <summary>
        /// Filled from the query string in OnInitializedAsync. A missing key leaves the field null.
        /// </summary>
        protected string redirectUrl;
        protected string error;
        protected string info;
        protected bool errorVisible;
        protected bool infoVisible;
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
        protected SecurityService Security { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // ParseQueryString decodes values, so ?error=Bad%20password gives error as "Bad
            // password". Each of the three lookups parses the query again.
            var uri = new Uri(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).ToString());
            error = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("error");
            info = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("info");
            redirectUrl = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("redirectUrl");
            // An alert is shown only for a non-empty message. A query of ?error= leaves the error
            // alert hidden.
            errorVisible = !string.IsNullOrEmpty(error);
            infoVisible = !string.IsNullOrEmpty(info);
        }

        /// <summary>
        /// Waits for the registration dialog to close. Closing it with any other value, or without
        /// one, leaves info and its visibility as they were.
        /// </summary>
        protected async System.Threading.Tasks.Task Register()
        {
            var result = await DialogService.OpenAsync<RegisterApplicationUser>("Register Application User");

            // The comparison is with the boolean true, so only a dialog closed with true counts as
            // accepted registration.
            if (result == true)
            {
                infoVisible = true;
                info = "Registration accepted. Please check your email for further instructions.";
            }
        }

        protected async System.Threading.Tasks.Task ResetPassword()
        {
            // Same flow as Register, using the reset dialog and its own info message.
            var result = await DialogService.OpenAsync<ResetPassword>("Reset password");

            if (result == true)
            {
                infoVisible = true;
                info = "Password reset successfully. Please check your email for further instructions.";
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The page title is set separately from the visible heading below it.
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Login")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenText>(3);
            builder.AddComponentParameter(4, "Text", "Login");
            builder.AddComponentParameter(5, "TextStyle", TextStyle.H5);
            builder.AddComponentParameter(6, "class", "mb-4");
            builder.AddComponentParameter(7, "TagName", TagName.H2);
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(8);
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(10);
                row.AddComponentParameter(11, "SizeMD", (int?)12);
                row.AddComponentParameter(12, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenTemplateForm<string>>(13);
                    // Sent as a normal HTML form post to the server endpoint, not through
                    // HttpClient; redirectUrl is encoded again, so its own query string stays whole,
                    // and becomes the text "redirectUrl=" with nothing after it when absent.
                    column.AddComponentParameter(14, "Action", "account/login?redirectUrl=" + System.Web.HttpUtility.UrlEncode(redirectUrl));
                    // Posted as a plain form with method post. The fields RadzenLogin renders are
                    // submitted to the action URL instead of being sent as a model.
                    column.AddComponentParameter(15, "Data", "login");
                    column.AddComponentParameter(16, "Method", "post");
                    column.AddComponentParameter(17, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<RadzenAlert>(18);
                        form.AddComponentParameter(19, "Shade", Shade.Lighter);
                        form.AddComponentParameter(20, "Variant", Variant.Flat);
                        form.AddComponentParameter(21, "Size", AlertSize.Small);
                        form.AddComponentParameter(22, "AlertStyle", AlertStyle.Danger);
                        // Both alerts are always rendered into the tree. The flags from
                        // OnInitializedAsync, Register or ResetPassword decide whether each one is
                        // shown.
                        form.AddComponentParameter(23, "Visible", errorVisible);
                        form.AddComponentParameter(24, "ChildContent", (RenderFragment)(alert => alert.AddContent(25, error)));
                        form.CloseComponent();

                        form.OpenComponent<RadzenAlert>(26);
                        form.AddComponentParameter(27, "Shade", Shade.Lighter);
                        form.AddComponentParameter(28, "Variant", Variant.Flat);
                        form.AddComponentParameter(29, "Size", AlertSize.Small);
                        form.AddComponentParameter(30, "AlertStyle", AlertStyle.Info);
                        form.AddComponentParameter(31, "Visible", infoVisible);
                        form.AddComponentParameter(32, "ChildContent", (RenderFragment)(alert => alert.AddContent(33, info)));
                        form.CloseComponent();

                        form.OpenComponent<RadzenLogin>(34);
                        form.AddComponentParameter(35, "AllowResetPassword", true);
                        form.AddComponentParameter(36, "AllowRegister", true);
                        form.AddComponentParameter(37, "FormFieldVariant", (Variant?)Variant.Outlined);
                        // The callback is typed for a string argument, but the handler takes none,
                        // so the value RadzenLogin passes is ignored.
                        form.AddComponentParameter(38, "ResetPassword", EventCallback.Factory.Create<string>(this, new Func<Task>(ResetPassword)));
                        form.AddComponentParameter(39, "Register", EventCallback.Factory.Create(this, new Func<Task>(Register)));
                        form.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
