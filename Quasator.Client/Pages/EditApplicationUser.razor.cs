/*
 * Loads one user by the route Id, shows an edit form for the user's email, roles and password, and
 * sends the edited user back through SecurityService. OnInitializedAsync fills the fields: first
 * the user, then the ids of that user's roles, then every role for the picker. BuildRenderTree
 * binds the text and password inputs straight to properties of `user`, and binds the role picker
 * to `userRoles`, which holds only ids. FormSubmit turns those ids back into role objects before
 * calling UpdateUser. It closes the current dialog on success and shows the message in the alert
 * on failure.
 */
using System.Linq.Expressions;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;

using Quasator.Server.Models;

using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages
{
    /// <summary>
    /// [Authorize] marks the page as needing an authorized user; the {Id} route segment binds to
    /// the Id parameter below.
    /// </summary>
    [Authorize]
    [Layout(typeof(Layout.MainLayout))]
    [Route("/edit-application-user/{Id}")]
    public class EditApplicationUser : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        protected DialogService DialogService { get; set; } = default!;

        [Inject]
        protected TooltipService TooltipService { get; set; } = default!;

        [Inject]
        protected ContextMenuService ContextMenuService{ get; set; } = default!;

        [Inject]
        protected NotificationService NotificationService { get; set; } = default!;

        /// <summary>
        /// Filled from the route; every use below swaps a null for an empty string.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = default!;

        [Inject]
        protected SecurityService Security { get; set; } = default!;
        /// <summary>
        /// Every role that can be picked; the picker shows these, and FormSubmit maps the chosen
        /// ids back onto them.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.ApplicationRole> roles = default!;
        protected Quasator.Server.Models.ApplicationUser user = default!;

        /// <summary>
        /// Ids of the roles currently selected; starts as the loaded user's role ids and is
        /// replaced whenever the picker changes.
        /// </summary>
        protected IEnumerable<string> userRoles = default!;
        /// <summary>
        /// Text and visibility of the alert at the top of the form, set only when FormSubmit
        /// catches an exception.
        /// </summary>
        protected string error = default!;
        protected bool errorVisible;

        protected override async Task OnInitializedAsync()
        {
            // The user must load first, because the next line reads its Roles.
            user = await Security.GetUserById(Id ?? "");
            // Select is deferred, so this enumerates the loaded role collection each time it is
            // read, until the picker assigns its own selection.
            userRoles = user.Roles.Select(role => role.Id);
            roles = await Security.GetRoles();
        }

        /// <summary>
        /// Receives the form's Data, which is the same `user` object the inputs have been writing
        /// into.
        /// </summary>
        protected async Task FormSubmit(Quasator.Server.Models.ApplicationUser user)
        {
            try
            {
                // Keeps every role whose Id is in the selection, in the order of `roles`. For
                // example, with roles [A(Id "1"), B("2"), C("3")] and selection ["3", "1"],
                // user.Roles becomes [A, C]; ids that match no loaded role are dropped.
                user.Roles = roles.Where(role => userRoles.Contains(role.Id)).ToList();
                // The route Id, not a value read from the user object, chooses which user is
                // updated.
                await Security.UpdateUser(Id ?? "", user);
                // Reached only when UpdateUser did not throw; closes the current dialog with a
                // null result.
                DialogService.Close(null);
            }
            catch (Exception ex)
            {
                // The dialog stays open so the user can read the message and retry.
                errorVisible = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Closes without calling UpdateUser; edits typed into `user` are not sent.
        /// </summary>
        protected async Task CancelClick()
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the markup by hand: Row &gt; Column &gt; TemplateForm, holding an error alert, a
        /// stack of fields and a stack of buttons. The sequence numbers are fixed literals, so
        /// Blazor's diff can match frames between renders; keep them constant when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<RadzenColumn>(2);
                rowBuilder.AddAttribute(3, "SizeMD", (int?)12);
                rowBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.ApplicationUser>>(5);
                    columnBuilder.AddAttribute(6, "Data", user);
                    // Hides the form until OnInitializedAsync has assigned `user`.
                    columnBuilder.AddAttribute(7, "Visible", user != null);
                    // The form hands its Data object to FormSubmit on submit.
                    columnBuilder.AddAttribute(8, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.ApplicationUser>(this, FormSubmit));
                    // The EditContext argument is not used; fields bind to `user` directly.
                    columnBuilder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.OpenComponent<RadzenAlert>(10);
                        formBuilder.AddAttribute(11, "Title", "Cannot update user");
                        formBuilder.AddAttribute(12, "Shade", Shade.Lighter);
                        formBuilder.AddAttribute(13, "Variant", Variant.Flat);
                        formBuilder.AddAttribute(14, "Size", AlertSize.Small);
                        formBuilder.AddAttribute(15, "AlertStyle", AlertStyle.Danger);
                        // Shown only after a failed save, with `error` as its body.
                        formBuilder.AddAttribute(16, "Visible", errorVisible);
                        formBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(alertBuilder =>
                        {
                            alertBuilder.AddContent(18, error);
                        }));
                        formBuilder.CloseComponent();

                        formBuilder.OpenComponent<RadzenStack>(20);
                        formBuilder.AddAttribute(21, "style", "margin-bottom: 1rem;");
                        formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(fieldsBuilder =>
                        {
                            fieldsBuilder.OpenComponent<RadzenFormField>(23);
                            fieldsBuilder.AddAttribute(24, "Text", "User name");
                            fieldsBuilder.AddAttribute(25, "Variant", Variant.Outlined);
                            fieldsBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                fieldBuilder.OpenComponent<RadzenTextBox>(27);
                                // The user name is displayed but cannot be edited, so the value
                                // sent back is the loaded one.
                                fieldBuilder.AddAttribute(28, "Disabled", true);
                                fieldBuilder.AddAttribute(29, "style", "width: 100%");
                                // The Name values given to these inputs are what the validators
                                // below refer to through their Component attribute.
                                fieldBuilder.AddAttribute(30, "Name", "UserName");
                                fieldBuilder.AddAttribute(31, "Value", user.UserName);
                                fieldBuilder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.UserName = value));
                                fieldBuilder.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => user.UserName));
                                fieldBuilder.CloseComponent();
                            }));
                            fieldsBuilder.CloseComponent();

                            fieldsBuilder.OpenComponent<RadzenFormField>(35);
                            fieldsBuilder.AddAttribute(36, "Text", "Email");
                            fieldsBuilder.AddAttribute(37, "Variant", Variant.Outlined);
                            fieldsBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                fieldBuilder.OpenComponent<RadzenTextBox>(39);
                                fieldBuilder.AddAttribute(40, "style", "width: 100%");
                                fieldBuilder.AddAttribute(41, "Name", "Email");
                                fieldBuilder.AddAttribute(42, "Value", user.Email);
                                fieldBuilder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.Email = value));
                                fieldBuilder.AddAttribute(44, "ValueExpression", (Expression<Func<string>>)(() => user.Email));
                                fieldBuilder.CloseComponent();
                            }));
                            fieldsBuilder.CloseComponent();

                            fieldsBuilder.OpenComponent<RadzenFormField>(46);
                            fieldsBuilder.AddAttribute(47, "Text", "Roles");
                            fieldsBuilder.AddAttribute(48, "Variant", Variant.Outlined);
                            fieldsBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                // Multiple selection with ValueProperty "Id" makes the value a set
                                // of role id strings, while TextProperty "Name" sets the label
                                // shown.
                                fieldBuilder.OpenComponent<RadzenDropDown<IEnumerable<string>>>(50);
                                fieldBuilder.AddAttribute(51, "Data", roles);
                                fieldBuilder.AddAttribute(52, "Multiple", true);
                                fieldBuilder.AddAttribute(53, "style", "width: 100%");
                                fieldBuilder.AddAttribute(54, "TextProperty", "Name");
                                fieldBuilder.AddAttribute(55, "ValueProperty", "Id");
                                fieldBuilder.AddAttribute(56, "Name", "Roles");
                                fieldBuilder.AddAttribute(57, "Value", userRoles);
                                // Replaces the whole selection, discarding the lazy sequence built
                                // in OnInitializedAsync.
                                fieldBuilder.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => userRoles = value));
                                fieldBuilder.AddAttribute(59, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => userRoles));
                                fieldBuilder.CloseComponent();
                            }));
                            fieldsBuilder.CloseComponent();

                            fieldsBuilder.OpenComponent<RadzenFormField>(61);
                            fieldsBuilder.AddAttribute(62, "Text", "Password");
                            fieldsBuilder.AddAttribute(63, "Variant", Variant.Outlined);
                            fieldsBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                fieldBuilder.OpenComponent<RadzenPassword>(65);
                                fieldBuilder.AddAttribute(66, "style", "display: block; width: 100%");
                                fieldBuilder.AddAttribute(67, "Name", "Password");
                                fieldBuilder.AddAttribute(68, "Value", user.Password);
                                fieldBuilder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.Password = value));
                                fieldBuilder.AddAttribute(70, "ValueExpression", (Expression<Func<string>>)(() => user.Password));
                                fieldBuilder.CloseComponent();
                            }));
                            // Requires the Password input to be filled, so every save needs a
                            // password typed in, even when only email or roles change.
                            fieldsBuilder.AddAttribute(71, "Helper", (RenderFragment)(helperBuilder =>
                            {
                                helperBuilder.OpenComponent<RadzenRequiredValidator>(72);
                                helperBuilder.AddAttribute(73, "Component", "Password");
                                helperBuilder.AddAttribute(74, "Text", "Password is required");
                                helperBuilder.CloseComponent();
                            }));
                            fieldsBuilder.CloseComponent();

                            fieldsBuilder.OpenComponent<RadzenFormField>(76);
                            fieldsBuilder.AddAttribute(77, "Text", "Confirm Password");
                            fieldsBuilder.AddAttribute(78, "Variant", Variant.Outlined);
                            fieldsBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(fieldBuilder =>
                            {
                                fieldBuilder.OpenComponent<RadzenPassword>(80);
                                fieldBuilder.AddAttribute(81, "style", "display: block; width: 100%");
                                fieldBuilder.AddAttribute(82, "Name", "ConfirmPassword");
                                fieldBuilder.AddAttribute(83, "Value", user.ConfirmPassword);
                                fieldBuilder.AddAttribute(84, "ValueChanged", EventCallback.Factory.Create<string>(this, value => user.ConfirmPassword = value));
                                fieldBuilder.AddAttribute(85, "ValueExpression", (Expression<Func<string>>)(() => user.ConfirmPassword));
                                fieldBuilder.CloseComponent();
                            }));
                            // Checks ConfirmPassword against the password value.
                            fieldsBuilder.AddAttribute(86, "Helper", (RenderFragment)(helperBuilder =>
                            {
                                helperBuilder.OpenComponent<RadzenCompareValidator>(87);
                                helperBuilder.AddAttribute(88, "Text", "Passwords must match");
                                helperBuilder.AddAttribute(89, "Component", "ConfirmPassword");
                                // user.Password is read at render time; each password ValueChanged
                                // causes a re-render, so the compared value follows the latest
                                // entry.
                                helperBuilder.AddAttribute(90, "Value", (object)user.Password);
                                helperBuilder.CloseComponent();
                            }));
                            fieldsBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();

                        // Right-aligned row holding the Save and Cancel buttons.
                        formBuilder.OpenComponent<RadzenStack>(92);
                        formBuilder.AddAttribute(93, "Orientation", Orientation.Horizontal);
                        formBuilder.AddAttribute(94, "AlignItems", AlignItems.Center);
                        formBuilder.AddAttribute(95, "JustifyContent", JustifyContent.End);
                        formBuilder.AddAttribute(96, "Gap", "0.5rem");
                        formBuilder.AddAttribute(97, "ChildContent", (RenderFragment)(buttonsBuilder =>
                        {
                            buttonsBuilder.OpenComponent<RadzenButton>(98);
                            // A submit button triggers the form's submit, running validation and
                            // FormSubmit, instead of using a Click handler.
                            buttonsBuilder.AddAttribute(99, "ButtonType", ButtonType.Submit);
                            buttonsBuilder.AddAttribute(100, "Icon", "save");
                            buttonsBuilder.AddAttribute(101, "Text", "Save");
                            buttonsBuilder.AddAttribute(102, "Variant", Variant.Flat);
                            buttonsBuilder.CloseComponent();

                            buttonsBuilder.OpenComponent<RadzenButton>(104);
                            buttonsBuilder.AddAttribute(105, "ButtonStyle", ButtonStyle.Light);
                            buttonsBuilder.AddAttribute(106, "Text", "Cancel");
                            // Cancel uses an explicit Click handler because it is not a submit
                            // button.
                            buttonsBuilder.AddAttribute(107, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelClick));
                            buttonsBuilder.AddAttribute(108, "Variant", Variant.Flat);
                            buttonsBuilder.CloseComponent();
                        }));
                        formBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
