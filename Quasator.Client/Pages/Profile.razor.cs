/*
 * Blazor page at /profile where a signed-in user changes their password. OnInitializedAsync loads
 * the current user's record, and BuildRenderTree hides the form until that record arrives. The
 * three password inputs write into component fields, and the form's validators read those fields.
 * When the form submits, FormSubmit passes the old and new password to the security service. It
 * then sets one of two flags, and the next render turns that flag into a danger or a success
 * alert.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text.Json;
using Quasator.Client.Layout;
using Quasator.Server.Models;

namespace Quasator.Client.Pages
{
    /// <summary>
    /// Represents the Profile component.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/profile")]
    public class Profile : ComponentBase
    {
        /// <summary>
        /// Filled by the framework's dependency injection before OnInitializedAsync runs, like
        /// every [Inject] property below.
        /// </summary>
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Gets or sets the navigation manager.
        /// </summary>
        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Gets or sets the dialog service.
        /// </summary>
        [Inject]
        protected DialogService DialogService { get; set; }

        /// <summary>
        /// Gets or sets the tooltip service.
        /// </summary>
        [Inject]
        protected TooltipService TooltipService { get; set; }

        /// <summary>
        /// Gets or sets the context menu service.
        /// </summary>
        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        /// <summary>
        /// Gets or sets the notification service.
        /// </summary>
        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Gets or sets the security service.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Null until OnInitializedAsync completes; the form's Visible attribute is tied to this,
        /// so the form is not shown while it is null.
        /// </summary>
        protected ApplicationUser user;

        /// <summary>
        /// Starts as an empty string rather than null, so the required validator has a value to
        /// check before the user types. Written by the input's ValueChanged callback on each
        /// change.
        /// </summary>
        protected string oldPassword = "";

        /// <summary>
        /// Sent to the security service on submit; it is also read at render time as the comparison
        /// value for the confirm field.
        /// </summary>
        protected string newPassword = "";

        /// <summary>
        /// Never sent to the server; it exists only so the compare validator can check it against
        /// newPassword.
        /// </summary>
        protected string confirmPassword = "";

        /// <summary>
        /// Holds the message of the last exception from ChangePassword, shown as the danger alert's
        /// body.
        /// </summary>
        protected string error;
        /// <summary>
        /// These two flags drive the alerts' Visible attributes; FormSubmit leaves at most one of
        /// them true after an attempt.
        /// </summary>
        protected bool errorVisible;
        protected bool successVisible;

        /// <summary>
        /// Method invoked when the component is ready to start, having received its
        /// initial parameters from its parent in the render tree.
        /// Override this method if you will perform an asynchronous operation and
        /// want the component to refresh when that operation is completed.
        /// </summary>
        /// <returns>A <see cref="System.Threading.Tasks.Task" /> representing any asynchronous operation.</returns>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // If the current user's Id is null, an empty string is passed instead. The first
            // render happens before this await finishes, and the framework renders again when the
            // task completes, which is when the form appears.
            user = await Security.GetUserById(Security.User.Id ?? "");
        }

        /// <summary>
        /// Handles form submission.
        /// </summary>
        /// <returns></returns>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            // Failures are shown in the danger alert rather than thrown, so the page stays usable
            // after a rejected change. Both flags of the earlier attempt are cleared first, so only
            // this attempt's alert shows.
            errorVisible = successVisible = false;
            // This handler is wired to the form's Submit callback, so it runs after the form's
            // validators have accepted the three fields.
            try
            {
                // Only the old and new passwords are passed; the confirmation was already compared
                // by the compare validator.
                await Security.ChangePassword(oldPassword, newPassword);
                // Set only if ChangePassword returned without throwing.
                successVisible = true;
            }
            catch (System.Exception ex)
            {
                errorVisible = true;
                // The exception text is shown verbatim to the user in the danger alert.
                error = ex.Message;
            }
        }

        /// <summary>
        /// Renders the page title, the heading and the change password form.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer arguments are the renderer's sequence numbers, used to match frames
            // between renders. They are literals, unique across this method, so a new element
            // needs new numbers rather than values computed at run time.
            builder.OpenComponent<PageTitle>(0);
            // Sets the document title to "Profile" through the framework's PageTitle component.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Profile")));
            builder.CloseComponent();

            // Outer vertical stack holding the header row and the form row.
            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<RadzenRow>(5);
                page.AddAttribute(6, "AlignItems", AlignItems.Center);
                page.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    // A size of 12 spans the full width of Radzen's 12-column row.
                    headerRow.AddAttribute(9, "Size", (int?)12);
                    headerRow.AddAttribute(10, "ChildContent", (RenderFragment)(headerColumn =>
                    {
                        headerColumn.OpenComponent<RadzenText>(11);
                        // Visible heading that styles an h1 element with the H3 text style; the
                        // margin is removed so it sits flush in the row.
                        headerColumn.AddAttribute(12, "Text", "Profile");
                        headerColumn.AddAttribute(13, "TextStyle", TextStyle.H3);
                        headerColumn.AddAttribute(14, "TagName", TagName.H1);
                        headerColumn.AddAttribute(15, "style", "margin: 0");
                        headerColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                page.CloseComponent();

                page.OpenComponent<RadzenRow>(16);
                page.AddAttribute(17, "ChildContent", (RenderFragment)(formRow =>
                {
                    formRow.OpenComponent<RadzenColumn>(18);
                    // SizeMD sets the column width from the medium breakpoint upward; here it is
                    // the full row.
                    formRow.AddAttribute(19, "SizeMD", (int?)12);
                    formRow.AddAttribute(20, "ChildContent", (RenderFragment)(formColumn =>
                    {
                        formColumn.OpenComponent<RadzenTemplateForm<ApplicationUser>>(21);
                        formColumn.AddAttribute(22, "Method", "post");
                        // Creating the callback with this as receiver makes the component
                        // re-render after FormSubmit's task completes, which is what shows the
                        // alert it selected.
                        formColumn.AddAttribute(23, "Submit", EventCallback.Factory.Create<ApplicationUser>(this, new System.Func<System.Threading.Tasks.Task>(FormSubmit)));
                        // The form is bound to the loaded user record, while the inputs below bind
                        // to the component's own string fields.
                        formColumn.AddAttribute(24, "Data", user);
                        // Keeps the form hidden while user is null, that is, until loading has
                        // finished.
                        formColumn.AddAttribute(25, "Visible", user != null);
                        formColumn.AddAttribute(26, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                        {
                            form.OpenComponent<RadzenAlert>(27);
                            form.AddAttribute(28, "Size", AlertSize.Large);
                            form.AddAttribute(29, "Shade", Shade.Dark);
                            form.AddAttribute(30, "AlertStyle", AlertStyle.Danger);
                            form.AddAttribute(31, "Variant", Variant.Flat);
                            form.AddAttribute(32, "Title", "Cannot change password");
                            // Reads the flag set by FormSubmit; re-rendered after each submit.
                            form.AddAttribute(33, "Visible", errorVisible);
                            // The body is the stored exception message, which is null before any
                            // failure.
                            form.AddAttribute(34, "ChildContent", (RenderFragment)(alert => alert.AddContent(35, error)));
                            form.CloseComponent();

                            form.OpenComponent<RadzenAlert>(36);
                            form.AddAttribute(37, "Size", AlertSize.Large);
                            form.AddAttribute(38, "Shade", Shade.Dark);
                            form.AddAttribute(39, "AlertStyle", AlertStyle.Success);
                            form.AddAttribute(40, "Variant", Variant.Flat);
                            // Shown only after ChangePassword succeeded in the most recent submit.
                            form.AddAttribute(41, "Visible", successVisible);
                            form.AddAttribute(42, "ChildContent", (RenderFragment)(alert => alert.AddContent(43, "Your password has been changed.")));
                            form.CloseComponent();

                            form.OpenComponent<RadzenStack>(44);
                            // Adds space between the last field and the button row.
                            form.AddAttribute(45, "style", "margin-bottom: 1rem;");
                            form.AddAttribute(46, "ChildContent", (RenderFragment)(fields =>
                            {
                                fields.OpenComponent<RadzenFormField>(47);
                                fields.AddAttribute(48, "Text", "Old Password");
                                fields.AddAttribute(49, "Variant", Variant.Outlined);
                                fields.AddAttribute(50, "ChildContent", (RenderFragment)(field =>
                                {
                                    field.OpenComponent<RadzenPassword>(51);
                                    field.AddAttribute(52, "style", "display: block; width: 100%");
                                    // This Name is how the validator below finds the input; it
                                    // must stay equal to that validator's Component value.
                                    field.AddAttribute(53, "Name", "OldPassword");
                                    field.AddAttribute(54, "Value", oldPassword);
                                    // Each change writes the typed text back into oldPassword;
                                    // with this as receiver, the component re-renders afterwards.
                                    field.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => oldPassword = value));
                                    // Tells the form which value the input edits, so validation
                                    // messages are attached to it.
                                    field.AddAttribute(56, "ValueExpression", (Expression<System.Func<string>>)(() => oldPassword));
                                    field.CloseComponent();
                                }));
                                fields.AddAttribute(57, "Helper", (RenderFragment)(helper =>
                                {
                                    helper.OpenComponent<RadzenRequiredValidator>(58);
                                    // Refers to the input named OldPassword above; an empty value
                                    // blocks submission and shows this text.
                                    helper.AddAttribute(59, "Component", "OldPassword");
                                    helper.AddAttribute(60, "Text", "Enter your current password");
                                    helper.CloseComponent();
                                }));
                                fields.CloseComponent();

                                fields.OpenComponent<RadzenFormField>(61);
                                fields.AddAttribute(62, "Text", "New Password");
                                fields.AddAttribute(63, "Variant", Variant.Outlined);
                                fields.AddAttribute(64, "ChildContent", (RenderFragment)(field =>
                                {
                                    field.OpenComponent<RadzenPassword>(65);
                                    field.AddAttribute(66, "style", "display: block; width: 100%");
                                    // Matched by name by the required validator below.
                                    field.AddAttribute(67, "Name", "NewPassword");
                                    field.AddAttribute(68, "Value", newPassword);
                                    // Updating newPassword triggers a re-render, which also
                                    // refreshes the comparison value given to the compare
                                    // validator on the confirm field.
                                    field.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => newPassword = value));
                                    field.AddAttribute(70, "ValueExpression", (Expression<System.Func<string>>)(() => newPassword));
                                    field.CloseComponent();
                                }));
                                fields.AddAttribute(71, "Helper", (RenderFragment)(helper =>
                                {
                                    helper.OpenComponent<RadzenRequiredValidator>(72);
                                    // Blocks submission while the new password is empty.
                                    helper.AddAttribute(73, "Component", "NewPassword");
                                    helper.AddAttribute(74, "Text", "Enter your new password");
                                    helper.CloseComponent();
                                }));
                                fields.CloseComponent();

                                fields.OpenComponent<RadzenFormField>(75);
                                fields.AddAttribute(76, "Text", "Confirm Password");
                                fields.AddAttribute(77, "Variant", Variant.Outlined);
                                fields.AddAttribute(78, "ChildContent", (RenderFragment)(field =>
                                {
                                    field.OpenComponent<RadzenPassword>(79);
                                    field.AddAttribute(80, "style", "display: block; width: 100%");
                                    // Two validators below target this name: one for presence and
                                    // one for equality.
                                    field.AddAttribute(81, "Name", "ConfirmPassword");
                                    field.AddAttribute(82, "Value", confirmPassword);
                                    field.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => confirmPassword = value));
                                    field.AddAttribute(84, "ValueExpression", (Expression<System.Func<string>>)(() => confirmPassword));
                                    field.CloseComponent();
                                }));
                                fields.AddAttribute(85, "Helper", (RenderFragment)(helper =>
                                {
                                    helper.OpenComponent<RadzenRequiredValidator>(86);
                                    // Blocks submission while the confirmation is empty.
                                    helper.AddAttribute(87, "Component", "ConfirmPassword");
                                    helper.AddAttribute(88, "Text", "Confirm your new password");
                                    helper.CloseComponent();

                                    // Compares the confirm field with newPassword as it was at the
                                    // last render. For example, "abc1" against "abc2" shows the
                                    // message and blocks Submit, while "abc1" against "abc1"
                                    // passes.
                                    helper.OpenComponent<RadzenCompareValidator>(89);
                                    helper.AddAttribute(90, "Component", "ConfirmPassword");
                                    helper.AddAttribute(91, "Text", "Passwords should be the same");
                                    // Boxed to object because the validator's Value parameter is
                                    // typed as object.
                                    helper.AddAttribute(92, "Value", (object)newPassword);
                                    helper.CloseComponent();
                                }));
                                fields.CloseComponent();
                            }));
                            form.CloseComponent();

                            form.OpenComponent<RadzenStack>(93);
                            // The button row is laid out horizontally, centred vertically and
                            // pushed to the right end.
                            form.AddAttribute(94, "Orientation", Orientation.Horizontal);
                            form.AddAttribute(95, "AlignItems", AlignItems.Center);
                            form.AddAttribute(96, "JustifyContent", JustifyContent.End);
                            form.AddAttribute(97, "ChildContent", (RenderFragment)(buttons =>
                            {
                                buttons.OpenComponent<RadzenButton>(98);
                                // A submit-type button makes the enclosing form run its validators
                                // and, when they pass, raise Submit, which calls FormSubmit.
                                buttons.AddAttribute(99, "ButtonType", ButtonType.Submit);
                                buttons.AddAttribute(100, "Text", "Change password");
                                buttons.AddAttribute(101, "Variant", Variant.Flat);
                                buttons.CloseComponent();
                            }));
                            form.CloseComponent();
                        }));
                        formColumn.CloseComponent();
                    }));
                    formRow.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
