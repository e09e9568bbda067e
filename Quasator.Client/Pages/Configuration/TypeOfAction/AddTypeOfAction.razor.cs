/*
 * Builds, in hand-written render-tree code, a form that creates one TypeOfAction record.
 * OnInitializedAsync supplies an empty entity, and the nested builders lay out an error alert, a
 * template form with four date pickers, five text boxes, and Save and Cancel buttons. Each input
 * writes straight back into the shared typeOfAction field through its ValueChanged callback. Save
 * submits the form to FormSubmit, which creates the record through quasatorService and closes the
 * dialog with it. A failure sets errorVisible instead, so the alert shows. Cancel closes the
 * dialog with null.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages.Configuration.TypeOfAction
{
    /// <summary>
    /// Only authenticated users can reach the route, and it renders inside MainLayout.
    /// </summary>
    [Authorize]
    [Route("/add-type-of-action")]
    [Layout(typeof(Quasator.Client.Layout.MainLayout))]
    public class AddTypeOfAction : ComponentBase
    {
        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected Radzen.DialogService DialogService { get; set; }

        [Inject]
        protected Radzen.TooltipService TooltipService { get; set; }

        [Inject]
        protected Radzen.ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected Radzen.NotificationService NotificationService { get; set; }
        /// <summary>
        /// Used only by FormSubmit to persist the new record.
        /// </summary>
        [Inject]
        public quasatorService quasatorService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Runs before the first render, so the form builders find a non-null entity to bind
            // to.
            typeOfAction = new Quasator.Server.Models.quasator.TypeOfAction();
        }
        /// <summary>
        /// Starts false; FormSubmit sets it on a failed save, and BuildColumnContent passes it as
        /// the alert's Visible flag.
        /// </summary>
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.TypeOfAction typeOfAction;
        
        protected bool hasChanges = false;

        /// <summary>
        /// Called by the template form on submit, after its validators pass, such as the required
        /// check on Name.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                    await quasatorService.CreateTypeOfAction(typeOfAction);
                // Hands the saved entity back to whoever opened the dialog, so the caller can tell
                // a save from a cancel.
                DialogService.Close(typeOfAction);
            }
            catch (Exception)
            {
                // Any exception from the create call ends here. The component re-renders after the
                // handler completes, so the alert appears with the form still filled in.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null tells the opener that nothing was saved.
            DialogService.Close(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected bool canEdit = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab title for this page.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add TypeOfAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save TypeOfAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.quasator.TypeOfAction>>(7);
            builder.AddAttribute(8, "Data", typeOfAction);
            // The form is hidden while there is no entity or while canEdit is false.
            builder.AddAttribute(9, "Visible", typeOfAction != null && canEdit);
            // Creating the callback with this as receiver makes the component re-render after
            // FormSubmit finishes, which is how a changed errorVisible reaches the alert.
            builder.AddAttribute(10, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.quasator.TypeOfAction>(this, FormSubmit));
            // The EditContext argument is ignored; each render returns the same BuildFormContent
            // fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "style", "margin-top:1rem;");
            builder.AddAttribute(4, "Orientation", Radzen.Orientation.Horizontal);
            builder.AddAttribute(5, "AlignItems", AlignItems.Center);
            builder.AddAttribute(6, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each call gets its own region number, from 0 to 8, so the helpers can reuse the same
        /// inner sequence numbers without clashing in the renderer's diff.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddDateField(builder, 0, "Created At", "CreatedAt", typeOfAction.CreatedAt, value => typeOfAction.CreatedAt = value, () => typeOfAction.CreatedAt);
            AddDateField(builder, 1, "Updated At", "UpdatedAt", typeOfAction.UpdatedAt, value => typeOfAction.UpdatedAt = value, () => typeOfAction.UpdatedAt);
            AddDateField(builder, 2, "Deleted At", "DeletedAt", typeOfAction.DeletedAt, value => typeOfAction.DeletedAt = value, () => typeOfAction.DeletedAt);
            AddDateField(builder, 3, "Processed At", "ProcessedAt", typeOfAction.ProcessedAt, value => typeOfAction.ProcessedAt = value, () => typeOfAction.ProcessedAt);
            AddTextField(builder, 4, "Created By", "CreatedBy", typeOfAction.CreatedBy, value => typeOfAction.CreatedBy = value, () => typeOfAction.CreatedBy, null);
            AddTextField(builder, 5, "Updated By", "UpdatedBy", typeOfAction.UpdatedBy, value => typeOfAction.UpdatedBy = value, () => typeOfAction.UpdatedBy, null);
            AddTextField(builder, 6, "Deleted By", "DeletedBy", typeOfAction.DeletedBy, value => typeOfAction.DeletedBy = value, () => typeOfAction.DeletedBy, null);
            AddTextField(builder, 7, "Processed By", "ProcessedBy", typeOfAction.ProcessedBy, value => typeOfAction.ProcessedBy = value, () => typeOfAction.ProcessedBy, null);
            // Only Name passes a message, so it is the only field with a required validator.
            AddTextField(builder, 8, "Name", "Name", typeOfAction.Name, value => typeOfAction.Name = value, () => typeOfAction.Name, "Name is required");
        }

        /// <summary>
        /// Generic over TValue so the picker matches each property's own type. The value is
        /// captured at render time; after setValue changes the entity, the re-render passes the new
        /// value in.
        /// </summary>
        private void AddDateField<TValue>(RenderTreeBuilder builder, int sequence, string label, string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            // The region scopes the inner sequence numbers. For example, the Name field is region
            // 8, and its frames inside are numbered 0 to 4.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<TValue>>(0);
                field.AddAttribute(1, "DateFormat", "MM/dd/yyyy");
                field.AddAttribute(2, "style", "display: block; width: 100%");
                field.AddAttribute(3, "Name", name);
                field.AddAttribute(4, "Value", value);
                // Receiver this makes ComponentBase re-render after each change, so the picker
                // shows the stored value.
                field.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                // ValueExpression tells the form's validation which model property this input
                // edits.
                field.AddAttribute(6, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same layout as AddDateField, but with a text box. When requiredText is not null, it also
        /// adds a validator beneath the field.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression, string requiredText)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(0);
                field.AddAttribute(1, "style", "display: block; width: 100%");
                field.AddAttribute(2, "Name", name);
                field.AddAttribute(3, "Value", value);
                field.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddAttribute(5, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            if (requiredText != null)
            {
                // Helper is added after ChildContent but still among the form field's attributes.
                // Its fixed sequence number 4 keeps diffing stable whether the validator is
                // present or not.
                builder.AddAttribute(4, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(0);
                    // The validator finds its input by the Name given to the text box, so the two
                    // strings must stay equal.
                    helper.AddAttribute(1, "Component", name);
                    helper.AddAttribute(2, "Text", requiredText);
                    helper.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
            // Submit type makes this button trigger the template form's Submit, and so FormSubmit,
            // instead of using a Click handler.
            builder.AddAttribute(2, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(3, "Icon", "save");
            builder.AddAttribute(4, "Text", "Save");
            builder.AddAttribute(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddAttribute(8, "Text", "Cancel");
            builder.AddAttribute(9, "Variant", Variant.Flat);
            // Cancel is a plain button, so clicking it skips validation and goes straight to
            // CancelButtonClick.
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }
    }
}
