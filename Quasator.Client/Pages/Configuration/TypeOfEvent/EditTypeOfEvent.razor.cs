/*
 * Shows an edit form for one TypeOfEvent record and saves it through quasatorService. The Blazor
 * render tree is built by hand in C#, with no Razor markup. OnInitializedAsync loads the record by
 * Id into typeOfEvent, and each input writes straight back into that object. On Save, FormSubmit
 * sends the object to UpdateTypeOfEvent and closes the dialog with it as the result. A 412
 * response instead flips hasChanges and canEdit, which hide the form and reveal the conflict rows.
 * ReloadButtonClick resets both flags and fetches the record again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Quasator.Client.Layout;
using Quasator.Server.Models.quasator;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;

namespace Quasator.Client.Pages.Configuration.TypeOfEvent
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/edit-type-of-event")]
    public class EditTypeOfEvent : ComponentBase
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
        /// The route template has no segment for Id, so Id has to arrive as a component parameter.
        /// The same value keys the first fetch, the update call and any reload.
        /// </summary>
        [Parameter]
        public long Id { get; set; }
        /// <summary>
        /// Set only in FormSubmit's catch block. It drives the Visible flag of the danger alert in
        /// BuildFormColumn.
        /// </summary>
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.TypeOfEvent typeOfEvent;

        /// <summary>
        /// Becomes true after a 412 response and shows the "conflicting changes" row with its
        /// Reload button.
        /// </summary>
        protected bool hasChanges = false;

        /// <summary>
        /// Becomes false after a 412 response. It hides the form and shows the "no longer
        /// available" row with its Close button.
        /// </summary>
        protected bool canEdit = true;

        protected override async Task OnInitializedAsync()
        {
            // Until this await completes, the first render has typeOfEvent as null, so only the
            // title and the empty rows appear.
            typeOfEvent = await quasatorService.GetTypeOfEventById(expand: null, id: Id);
        }
        /// <summary>
        /// Wired to the template form's Submit callback, so the Save button (ButtonType.Submit)
        /// reaches it through the form rather than through a direct Click handler.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                var result = await quasatorService.UpdateTypeOfEvent(Id, typeOfEvent);
                // Only a 412 status keeps the dialog open. Every other status that does not throw
                // falls through to Close.
                if (result.StatusCode == HttpStatusCode.PreconditionFailed)
                {
                    // Both flags change together, so the "no longer available" row and the
                    // "conflicting changes" row both become visible, while the form disappears.
                    hasChanges = true;
                    canEdit = false;
                    return;
                }
                // The edited object is returned as the dialog result, so whoever opened the dialog
                // can tell a save from a cancel, which closes with null.
                DialogService.Close(typeOfEvent);
            }
            catch (System.Exception)
            {
                // The exception is swallowed and the dialog stays open. The user sees "Cannot save
                // TypeOfEvent" and can submit again.
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Resets both flags before the fetch, so the form shows again once the new data is bound.
        /// Any local edits are replaced by the re-fetched object.
        /// </summary>
        protected async Task ReloadButtonClick(MouseEventArgs args)
        {
            hasChanges = false;
            canEdit = true;
            typeOfEvent = await quasatorService.GetTypeOfEventById(expand: null, id: Id);
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to their position, which lets the renderer diff
        /// frames between renders. Every nested RenderFragment lambda starts its own numbering at
        /// 0. The order is: page title, the "no longer available" row, the conflict row, then the
        /// form column.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit TypeOfEvent")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(3);
            // The row itself always renders. Only the label and button inside it obey the visible
            // flag, which here is !canEdit.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(row =>
                BuildMessageRow(row, "Item no longer available.", !canEdit, "Close", null, CancelButtonClick)));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
                BuildMessageRow(row, "Another user has made conflicting changes to one or more of the fields you have modified. Please reload.", hasChanges, "Reload", "autorenew", ReloadButtonClick)));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(7);
            builder.AddComponentParameter(8, "SizeMD", (int?)12);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildFormColumn);
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a 9/3 column split: a bold message on the left and one button on the right. The
        /// label and the button share the same visible flag, so they appear and disappear together.
        /// </summary>
        private void BuildMessageRow(RenderTreeBuilder builder, string message, bool visible, string buttonText, string buttonIcon, System.Func<MouseEventArgs, Task> onClick)
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "SizeMD", (int?)9);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenLabel>(0);
                column.AddComponentParameter(1, "style", "font-weight: bold");
                column.AddComponentParameter(2, "Text", message);
                column.AddComponentParameter(3, "Visible", visible);
                column.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)3);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Secondary);
                // When the icon is null, the attribute with sequence 2 is skipped. This is allowed
                // because sequence numbers only need to increase, not be contiguous.
                if (buttonIcon != null)
                {
                    column.AddComponentParameter(2, "Icon", buttonIcon);
                }
                column.AddComponentParameter(3, "style", "margin-bottom: 20px");
                column.AddComponentParameter(4, "Text", buttonText);
                column.AddComponentParameter(5, "Visible", visible);
                // Using this as the receiver makes the component re-render after the handler
                // finishes, so flag changes made in ReloadButtonClick show up.
                column.AddComponentParameter(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The alert sits above the form. The form renders only when typeOfEvent is loaded and
        /// canEdit is still true.
        /// </summary>
        private void BuildFormColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save TypeOfEvent")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.quasator.TypeOfEvent>>(7);
            builder.AddComponentParameter(8, "Data", typeOfEvent);
            builder.AddComponentParameter(9, "Visible", typeOfEvent != null && canEdit);
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.quasator.TypeOfEvent>(this, FormSubmit));
            // The EditContext argument is ignored. The lambda returns BuildFormContent as a plain
            // RenderFragment for the template body.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders five fields in a fixed order; only Name carries a validator. Below them is a
        /// right-aligned button bar with Save and Cancel.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(fields =>
            {
                // Each setter lambda writes into typeOfEvent directly, so the object that
                // FormSubmit sends already holds every edit.
                BuildFormField(fields, "Created At", field =>
                    BuildDatePicker(field, "CreatedAt", typeOfEvent.CreatedAt, value => typeOfEvent.CreatedAt = value, () => typeOfEvent.CreatedAt));
                BuildFormField(fields, "Updated At", field =>
                    BuildDatePicker(field, "UpdatedAt", typeOfEvent.UpdatedAt, value => typeOfEvent.UpdatedAt = value, () => typeOfEvent.UpdatedAt));
                BuildFormField(fields, "Created By", field =>
                    BuildTextBox(field, "CreatedBy", typeOfEvent.CreatedBy, value => typeOfEvent.CreatedBy = value, () => typeOfEvent.CreatedBy));
                BuildFormField(fields, "Updated By", field =>
                    BuildTextBox(field, "UpdatedBy", typeOfEvent.UpdatedBy, value => typeOfEvent.UpdatedBy = value, () => typeOfEvent.UpdatedBy));
                BuildFormField(fields, "Name", field =>
                    BuildTextBox(field, "Name", typeOfEvent.Name, value => typeOfEvent.Name = value, () => typeOfEvent.Name),
                    helper =>
                    {
                        helper.OpenComponent<RadzenRequiredValidator>(0);
                        // The value "Name" must match the Name parameter given to the Name text
                        // box. That match is how the required validator finds the input it checks.
                        helper.AddComponentParameter(1, "Component", "Name");
                        helper.AddComponentParameter(2, "Text", "Name is required");
                        helper.CloseComponent();
                    });
            }));
            builder.CloseComponent();

            // Sequence 2 follows the first stack's 0 and 1 within this builder, which keeps the
            // numbers increasing.
            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(0);
                buttons.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
                // Submit type makes the button trigger form validation, and then the form's Submit
                // callback, which is FormSubmit.
                buttons.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
                buttons.AddComponentParameter(3, "Icon", "save");
                buttons.AddComponentParameter(4, "Text", "Save");
                buttons.AddComponentParameter(5, "Variant", Variant.Flat);
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(6);
                buttons.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
                buttons.AddComponentParameter(8, "Text", "Cancel");
                buttons.AddComponentParameter(9, "Variant", Variant.Flat);
                buttons.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it touches no component state. The Helper slot is only added when a
        /// helper fragment is supplied, so sequence 4 is absent for fields without one.
        /// </summary>
        private static void BuildFormField(RenderTreeBuilder builder, string text, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(4, "Helper", helper);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic so the picker's value type follows whatever type the bound property has. Value,
        /// ValueChanged and ValueExpression are the three parameters that two-way binding needs.
        /// ValueExpression lets the EditContext identify the field for validation.
        /// </summary>
        private void BuildDatePicker<TValue>(RenderTreeBuilder builder, string name, TValue value, System.Action<TValue> setValue, Expression<System.Func<TValue>> valueExpression)
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", "MM/dd/yyyy");
            builder.AddComponentParameter(2, "style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The string counterpart of BuildDatePicker. It uses the same three binding parameters and
        /// the same full-width block style.
        /// </summary>
        private void BuildTextBox(RenderTreeBuilder builder, string name, string value, System.Action<string> setValue, Expression<System.Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }
    }
}
