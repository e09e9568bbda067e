/*
 * A Blazor page for creating an application user that collects an email, a set of roles and a
 * password with its confirmation, and sends them through SecurityService. On initialization it
 * creates an empty user and loads the role list. The render tree binds each field two-way: the
 * text fields bind to the user's properties, and the role picker binds to a separate list of role
 * ids. On submit, the selected ids are turned back into role objects and the user is created,
 * after which the hosting dialog closes. If any step throws, the exception message appears in an
 * alert at the top of the form instead. Cancel closes the dialog without creating anything.
 */
using System.Linq;

namespace Quasator.Client.Pages
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/add-application-user")]
    public class AddApplicationUser : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; } = default!;

        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Used to close the dialog that hosts this component, both after a successful save and on
        /// cancel.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.DialogService DialogService { get; set; } = default!;

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.TooltipService TooltipService { get; set; } = default!;

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.ContextMenuService ContextMenuService { get; set; } = default!;

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.NotificationService NotificationService { get; set; } = default!;

        /// <summary>
        /// Supplies the role list and performs the user creation; both calls are awaited, so their
        /// failures surface as exceptions in the calling method.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        protected Quasator.Client.SecurityService Security { get; set; } = default!;




        /// <summary>
        /// Assigns user before the await, so it is already set when the component first renders
        /// while roles are still loading. Until GetRoles returns, roles stays null.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            user = new();

            roles = await Security.GetRoles();
        }

        /// <summary>
        /// Raised by the template form's Submit callback with its Data object, which is the same
        /// instance as the user field that this parameter shadows.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit(Quasator.Server.Models.ApplicationUser user)
        {
            try
            {
                // Keeps the loaded roles whose Id is among the selected ids, in the order of roles
                // rather than selection order. For example, roles a, b, c with userRoles {"c","a"}
                // gives [a, c]. Ids not found in roles are dropped, and a null roles throws here
                // and is caught below.
                user.Roles = roles.Where(role => userRoles.Contains(role.Id)).ToList();

                // CreateUser is awaited before Close, so the dialog closes only if creation
                // succeeded; a failure skips Close and goes straight to the catch.
                await Security.CreateUser(user);
                DialogService.Close(null);
            }
            catch (System.Exception ex)
            {
                // Blazor re-renders after the event handler completes, which makes the alert bound
                // to errorVisible show ex.Message.
                errorVisible = true;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Passes the same null result as a successful save.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelClick()
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is a fixed constant that Blazor's
        /// diff uses to match frames between renders, so the numbers must stay unique and unchanged
        /// at each call site; new elements need new numbers. The nesting is row, then a 12-wide
        /// column, then the template form holding an alert, a stack of fields and a stack of
        /// buttons.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Radzen.Blazor.RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(row =>
            {
                row.OpenComponent<Radzen.Blazor.RadzenColumn>(2);
                row.AddAttribute(3, "SizeMD", (int?)12);
                row.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(column =>
                {
                    column.OpenComponent<Radzen.Blazor.RadzenTemplateForm<Quasator.Server.Models.ApplicationUser>>(5);
                    column.AddAttribute(6, "Data", user);
                    // The form is shown only once user has been assigned.
                    column.AddAttribute(7, "Visible", user != null);
                    column.AddAttribute(8, "Submit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Quasator.Server.Models.ApplicationUser>(this, FormSubmit));
                    // The form's child content is a template that receives the form's EditContext;
                    // every element inside it is rendered within the form.
                    column.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)(context => form =>
                    {
                        form.OpenComponent<Radzen.Blazor.RadzenAlert>(10);
                        form.AddAttribute(11, "Title", "Cannot create user");
                        form.AddAttribute(12, "Shade", Radzen.Shade.Lighter);
                        form.AddAttribute(13, "Variant", Radzen.Variant.Flat);
                        form.AddAttribute(14, "Size", Radzen.AlertSize.Small);
                        form.AddAttribute(15, "AlertStyle", Radzen.AlertStyle.Danger);
                        // The alert follows errorVisible, and its body shows the current error
                        // text set in FormSubmit.
                        form.AddAttribute(16, "Visible", errorVisible);
                        form.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(alert =>
                        {
                            alert.AddContent(18, error);
                        }));
                        form.CloseComponent();
                        form.AddMarkupContent(19, "\r\n\r\n            ");

                        form.OpenComponent<Radzen.Blazor.RadzenStack>(20);
                        form.AddAttribute(21, "style", "margin-bottom: 1rem;");
                        form.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(fields =>
                        {
                            fields.OpenComponent<Radzen.Blazor.RadzenFormField>(23);
                            fields.AddAttribute(24, "Text", "Email");
                            fields.AddAttribute(25, "Variant", Radzen.Variant.Outlined);
                            fields.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(field =>
                            {
                                field.OpenComponent<Radzen.Blazor.RadzenTextBox>(27);
                                field.AddAttribute(28, "style", "width: 100%");
                                field.AddAttribute(29, "Name", "Email");
                                // Value, ValueChanged and ValueExpression together form a two-way
                                // binding. ValueExpression identifies the bound property so
                                // validation can be tied to it.
                                field.AddAttribute(30, "Value", user.Email);
                                field.AddAttribute(31, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.Email = value));
                                field.AddAttribute(32, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.Email));
                                field.CloseComponent();
                            }));
                            fields.AddAttribute(33, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)(helper =>
                            {
                                helper.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(34);
                                // The required validator locates its input by the Name "Email", so
                                // this string and the text box's Name must change together.
                                helper.AddAttribute(35, "Component", "Email");
                                helper.AddAttribute(36, "Text", "Email is required");
                                helper.CloseComponent();
                            }));
                            fields.CloseComponent();
                            fields.AddMarkupContent(37, "\r\n                ");

                            fields.OpenComponent<Radzen.Blazor.RadzenFormField>(38);
                            fields.AddAttribute(39, "Text", "Roles");
                            fields.AddAttribute(40, "Variant", Radzen.Variant.Outlined);
                            fields.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(field =>
                            {
                                // The drop-down's value type is a sequence of strings because
                                // Multiple is on and ValueProperty is Id. The selected value is a
                                // list of role Id strings, displayed by Name, and not role
                                // objects. The conversion to roles happens in FormSubmit.
                                field.OpenComponent<Radzen.Blazor.RadzenDropDown<System.Collections.Generic.IEnumerable<string>>>(42);
                                field.AddAttribute(43, "Data", roles);
                                field.AddAttribute(44, "Multiple", true);
                                field.AddAttribute(45, "style", "width: 100%");
                                field.AddAttribute(46, "TextProperty", "Name");
                                field.AddAttribute(47, "ValueProperty", "Id");
                                field.AddAttribute(48, "Name", "Roles");
                                field.AddAttribute(49, "Value", userRoles);
                                // Each change replaces userRoles with the whole new selection
                                // rather than adding to it.
                                field.AddAttribute(50, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Collections.Generic.IEnumerable<string>>(this, value => userRoles = value));
                                field.AddAttribute(51, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Collections.Generic.IEnumerable<string>>>)(() => userRoles));
                                field.CloseComponent();
                            }));
                            fields.CloseComponent();
                            fields.AddMarkupContent(52, "\r\n                ");

                            fields.OpenComponent<Radzen.Blazor.RadzenFormField>(53);
                            fields.AddAttribute(54, "Text", "Password");
                            fields.AddAttribute(55, "Variant", Radzen.Variant.Outlined);
                            fields.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(field =>
                            {
                                field.OpenComponent<Radzen.Blazor.RadzenPassword>(57);
                                field.AddAttribute(58, "style", "display: block; width: 100%");
                                field.AddAttribute(59, "Name", "Password");
                                // The password binds directly to user.Password, which the compare
                                // validator below also reads.
                                field.AddAttribute(60, "Value", user.Password);
                                field.AddAttribute(61, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.Password = value));
                                field.AddAttribute(62, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.Password));
                                field.CloseComponent();
                            }));
                            fields.AddAttribute(63, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)(helper =>
                            {
                                helper.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(64);
                                // Matches the Name "Password" on the input above; the validator
                                // finds its input through this name.
                                helper.AddAttribute(65, "Component", "Password");
                                helper.AddAttribute(66, "Text", "Password is required");
                                helper.CloseComponent();
                            }));
                            fields.CloseComponent();
                            fields.AddMarkupContent(67, "\r\n                ");

                            fields.OpenComponent<Radzen.Blazor.RadzenFormField>(68);
                            fields.AddAttribute(69, "Text", "Confirm Password");
                            fields.AddAttribute(70, "Variant", Radzen.Variant.Outlined);
                            fields.AddAttribute(71, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(field =>
                            {
                                field.OpenComponent<Radzen.Blazor.RadzenPassword>(72);
                                field.AddAttribute(73, "style", "display: block; width: 100%");
                                field.AddAttribute(74, "Name", "ConfirmPassword");
                                field.AddAttribute(75, "Value", user.ConfirmPassword);
                                field.AddAttribute(76, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => user.ConfirmPassword = value));
                                field.AddAttribute(77, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => user.ConfirmPassword));
                                field.CloseComponent();
                            }));
                            fields.AddAttribute(78, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)(helper =>
                            {
                                helper.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(79);
                                helper.AddAttribute(80, "Component", "ConfirmPassword");
                                helper.AddAttribute(81, "Text", "ConfirmPassword is required");
                                helper.CloseComponent();
                                helper.AddMarkupContent(82, "\r\n                        ");
                                // Compares ConfirmPassword against user.Password as read during
                                // this render. Because every render re-reads it, editing Password
                                // updates the compared value. For example, "abc1" and "abc2" fail
                                // with "Passwords must match".
                                helper.OpenComponent<Radzen.Blazor.RadzenCompareValidator>(83);
                                helper.AddAttribute(84, "Text", "Passwords must match");
                                helper.AddAttribute(85, "Component", "ConfirmPassword");
                                helper.AddAttribute(86, "Value", (object)user.Password);
                                helper.CloseComponent();
                            }));
                            fields.CloseComponent();
                        }));
                        form.CloseComponent();
                        form.AddMarkupContent(87, "\r\n            ");

                        form.OpenComponent<Radzen.Blazor.RadzenStack>(88);
                        form.AddAttribute(89, "Orientation", Radzen.Orientation.Horizontal);
                        form.AddAttribute(90, "AlignItems", Radzen.AlignItems.Center);
                        form.AddAttribute(91, "JustifyContent", Radzen.JustifyContent.End);
                        form.AddAttribute(92, "Gap", "0.5rem");
                        form.AddAttribute(93, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<Radzen.Blazor.RadzenButton>(94);
                            // A submit-type button submits the enclosing template form, so the
                            // validators run before FormSubmit is reached.
                            buttons.AddAttribute(95, "ButtonType", Radzen.ButtonType.Submit);
                            buttons.AddAttribute(96, "Icon", "save");
                            buttons.AddAttribute(97, "Text", "Save");
                            buttons.AddAttribute(98, "Variant", Radzen.Variant.Flat);
                            buttons.CloseComponent();
                            buttons.AddMarkupContent(99, "\r\n                    ");
                            buttons.OpenComponent<Radzen.Blazor.RadzenButton>(100);
                            buttons.AddAttribute(101, "ButtonStyle", Radzen.ButtonStyle.Light);
                            buttons.AddAttribute(102, "Text", "Cancel");
                            // The cancel button uses a Click handler rather than submitting, so it
                            // closes the dialog without running validation.
                            buttons.AddAttribute(103, "Click", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelClick));
                            buttons.AddAttribute(104, "Variant", Radzen.Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        form.CloseComponent();
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Starts empty rather than null, so Contains in FormSubmit works with no selection and
        /// yields an empty Roles list.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<string> userRoles = System.Linq.Enumerable.Empty<string>();
        /// <summary>
        /// Null until OnInitializedAsync completes; it is both the drop-down's data source and the
        /// lookup table for FormSubmit.
        /// </summary>
        protected System.Collections.Generic.IEnumerable<Quasator.Server.Models.ApplicationRole> roles;

        /// <summary>
        /// The form's model object; every field binds to it, and the same instance is passed to
        /// FormSubmit.
        /// </summary>
        protected Quasator.Server.Models.ApplicationUser user;

        /// <summary>
        /// Holds the message of the last exception caught in FormSubmit, shown inside the alert.
        /// </summary>
        protected string error;
        /// <summary>
        /// Controls whether the alert is shown; FormSubmit sets it when creation fails.
        /// </summary>
        protected bool errorVisible;
    }
}
