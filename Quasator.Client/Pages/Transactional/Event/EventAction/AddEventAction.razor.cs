/*
 * Renders a form for creating a new EventAction record, built by hand in BuildRenderTree instead
 * of Razor markup. The page starts from an empty EventAction, and every input's ValueChanged
 * callback writes straight into that one instance. Five lookup drop-down grids get their rows on
 * demand: each grid calls its own load-data handler with filter, sort and paging arguments, and
 * the handler stores the returned page, total count and currently selected entity in fields that
 * the next render passes back to the grid. Save sends the bound object to CreateEventAction and
 * closes the dialog with it, while Cancel closes the dialog with null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

using System.Collections;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Text.Json;

using Quasator.Client;
using Quasator.Client.Pages;
using Quasator.Server.Models.quasator;
using Quasator.Client.Layout;

namespace Quasator.Client.Pages.Transactional.Event.EventAction
{
    /// <summary>
    /// Only authorized users can open the page, at /add-event-action inside MainLayout, but both
    /// exits close through DialogService rather than navigating.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/add-event-action")]
    public class AddEventAction : ComponentBase
    {
        /// <summary>
        /// Drives the Visible parameter of the "Cannot save EventAction" alert; FormSubmit sets it
        /// to true when saving throws, and nothing in this class sets it back to false.
        /// </summary>
        protected bool errorVisible;

        /// <summary>
        /// The record being created; every form field reads and writes its properties, and the same
        /// instance is sent to CreateEventAction and returned as the dialog result.
        /// </summary>
        protected Quasator.Server.Models.quasator.EventAction eventAction;

        /// <summary>
        /// Current page of rows for the Type Of Action grid; it stays null until the grid first
        /// raises LoadData, and each later load replaces it.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.TypeOfAction> typeOfActionsForTypeOfActionId;

        protected IEnumerable<Quasator.Server.Models.quasator.Event> eventsForEventId;

        /// <summary>
        /// Rows for the field labelled "Status1", which binds StatusIdOld; it is kept apart from
        /// statusesForStatusId so the two grids filter and page independently even though both
        /// query statuses.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.Status> statusesForStatusIdOld;

        protected IEnumerable<Quasator.Server.Models.quasator.Status> statusesForStatusId;

        protected IEnumerable<Quasator.Server.Models.quasator.File> filesForFileId;

        /// <summary>
        /// Total row count reported by the service for the last type-of-action query, passed to the
        /// grid as Count for its pager; a count is requested only when both Top and Skip are
        /// present.
        /// </summary>
        protected int typeOfActionsForTypeOfActionIdCount;

        /// <summary>
        /// Type-of-action entity whose Id equals eventAction.TypeOfActionId, passed to the grid as
        /// SelectedValue; it is replaced only when the lookup finds a row.
        /// </summary>
        protected Quasator.Server.Models.quasator.TypeOfAction typeOfActionsForTypeOfActionIdValue;

        protected int eventsForEventIdCount;

        protected Quasator.Server.Models.quasator.Event eventsForEventIdValue;

        protected int statusesForStatusIdOldCount;

        protected Quasator.Server.Models.quasator.Status statusesForStatusIdOldValue;

        protected int statusesForStatusIdCount;

        protected Quasator.Server.Models.quasator.Status statusesForStatusIdValue;

        protected int filesForFileIdCount;

        protected Quasator.Server.Models.quasator.File filesForFileIdValue;

        protected bool hasChanges = false;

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

        /// <summary>
        /// Data service behind every query and the create call in this component.
        /// </summary>
        [Inject]
        public quasatorService quasatorService { get; set; }

        /// <summary>
        /// Starts each visit with a fresh, unsaved EventAction so the form opens empty and all
        /// bindings point at this instance.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            eventAction = new Quasator.Server.Models.quasator.EventAction();
        }

        /// <summary>
        /// Fills the Type Of Action grid: one request fetches the filtered, sorted page, and a
        /// second request looks up the entity for the key already held in eventAction.
        /// </summary>
        protected async Task typeOfActionsForTypeOfActionIdLoadData(LoadDataArgs args)
        {
            try
            {
                // The typed filter becomes an OData contains() on Name with single quotes doubled,
                // so O'Neil becomes contains(Name, 'O''Neil'). An empty or null filter yields
                // contains(Name, ''), which matches every row. OrderBy, Top and Skip pass through
                // from the grid unchanged.
                var quasatorServiceResult = await quasatorService.GetTypeOfActions(filter: $@"contains(Name, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                typeOfActionsForTypeOfActionId = quasatorServiceResult.Value.AsODataEnumerable();
                typeOfActionsForTypeOfActionIdCount = quasatorServiceResult.Count;

                // The second query keeps SelectedValue in step with the stored key; a missing
                // match leaves the previous value in place.
                if (!object.Equals(eventAction.TypeOfActionId, null))
                {
                    var typeOfActionsForTypeOfActionIdResult = (await quasatorService.GetTypeOfActions(filter: $"Id eq {eventAction.TypeOfActionId}")).Value.FirstOrDefault();
                    if (typeOfActionsForTypeOfActionIdResult != null)
                    {
                        typeOfActionsForTypeOfActionIdValue = typeOfActionsForTypeOfActionIdResult;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to load {nameof(TypeOfAction)}"
                });
            }
        }

        /// <summary>
        /// Same load pattern for the Event grid, matching the typed text against Observation and
        /// looking up the entity for eventAction.EventId.
        /// </summary>
        protected async Task eventsForEventIdLoadData(LoadDataArgs args)
        {
            try
            {
                var quasatorServiceResult = await quasatorService.GetEvents(filter: $@"contains(Observation, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                eventsForEventId = quasatorServiceResult.Value.AsODataEnumerable();
                eventsForEventIdCount = quasatorServiceResult.Count;

                if (!object.Equals(eventAction.EventId, null))
                {
                    var eventsForEventIdResult = (await quasatorService.GetEvents(filter: $"Id eq {eventAction.EventId}")).Value.FirstOrDefault();
                    if (eventsForEventIdResult != null)
                    {
                        eventsForEventIdValue = eventsForEventIdResult;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to load Event"
                });
            }
        }

        /// <summary>
        /// Loads rows for the "Status1" grid by matching Color and resolves the entity for
        /// eventAction.StatusIdOld.
        /// </summary>
        protected async Task statusesForStatusIdOldLoadData(LoadDataArgs args)
        {
            try
            {
                var quasatorServiceResult = await quasatorService.GetStatuses(filter: $@"contains(Color, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                statusesForStatusIdOld = quasatorServiceResult.Value.AsODataEnumerable();
                statusesForStatusIdOldCount = quasatorServiceResult.Count;

                if (!object.Equals(eventAction.StatusIdOld, null))
                {
                    var statusesForStatusIdOldResult = (await quasatorService.GetStatuses(filter: $"Id eq {eventAction.StatusIdOld}")).Value.FirstOrDefault();
                    if (statusesForStatusIdOldResult != null)
                    {
                        statusesForStatusIdOldValue = statusesForStatusIdOldResult;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to load Status1"
                });
            }
        }

        /// <summary>
        /// Loads rows for the Status grid by matching Color and resolves the entity for
        /// eventAction.StatusId; its query is the same as the Status1 loader's, but results go to
        /// separate fields.
        /// </summary>
        protected async Task statusesForStatusIdLoadData(LoadDataArgs args)
        {
            try
            {
                var quasatorServiceResult = await quasatorService.GetStatuses(filter: $@"contains(Color, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                statusesForStatusId = quasatorServiceResult.Value.AsODataEnumerable();
                statusesForStatusIdCount = quasatorServiceResult.Count;

                if (!object.Equals(eventAction.StatusId, null))
                {
                    var statusesForStatusIdResult = (await quasatorService.GetStatuses(filter: $"Id eq {eventAction.StatusId}")).Value.FirstOrDefault();
                    if (statusesForStatusIdResult != null)
                    {
                        statusesForStatusIdValue = statusesForStatusIdResult;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to load {nameof(Status)}"
                });
            }
        }

        /// <summary>
        /// Loads rows for the File grid by matching HashCode and resolves the entity for
        /// eventAction.FileId.
        /// </summary>
        protected async Task filesForFileIdLoadData(LoadDataArgs args)
        {
            try
            {
                var quasatorServiceResult = await quasatorService.GetFiles(filter: $@"contains(HashCode, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                filesForFileId = quasatorServiceResult.Value.AsODataEnumerable();
                filesForFileIdCount = quasatorServiceResult.Count;

                if (!object.Equals(eventAction.FileId, null))
                {
                    var filesForFileIdResult = (await quasatorService.GetFiles(filter: $"Id eq {eventAction.FileId}")).Value.FirstOrDefault();
                    if (filesForFileIdResult != null)
                    {
                        filesForFileIdValue = filesForFileIdResult;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to load File"
                });
            }
        }

        /// <summary>
        /// Runs through the template form's Submit callback and saves the field value of
        /// eventAction rather than the callback's argument. Success closes the dialog with the
        /// record as its result. On an exception, Close is never reached: the dialog stays open
        /// with the error alert shown, so the user can edit and submit again.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await quasatorService.CreateEventAction(eventAction);
                DialogService.Close(eventAction);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closing with null lets whatever opened the dialog tell a cancel apart from a save, which
        /// always returns the record.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// The form renders only while this is true and eventAction is not null.
        /// </summary>
        protected bool canEdit = true;

        /// <summary>
        /// Sequence numbers are literal constants so the renderer can match frames between renders.
        /// Each nested RenderFragment restarts at 0 because it builds its own frame list.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add EventAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", 12);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(0);
                column.AddComponentParameter(1, "Shade", Shade.Lighter);
                column.AddComponentParameter(2, "Variant", Variant.Flat);
                column.AddComponentParameter(3, "Size", AlertSize.Small);
                column.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
                // Ties the alert to errorVisible, so it appears on the render that follows a
                // failed save.
                column.AddComponentParameter(5, "Visible", errorVisible);
                column.AddComponentParameter(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save EventAction")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.quasator.EventAction>>(7);
                column.AddComponentParameter(8, "Data", eventAction);
                // Hides the whole form, buttons included, while there is no record or editing is
                // turned off.
                column.AddComponentParameter(9, "Visible", eventAction != null && canEdit);
                // FormSubmit takes no parameters, so the submitted model passed by the form is
                // dropped and the method reads the field instead.
                column.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.quasator.EventAction>(this, FormSubmit));
                // The EditContext argument goes unused; the lambda just returns BuildFormContent
                // as the form's content.
                column.AddComponentParameter(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two stacks: the input fields first, then a horizontal, right-aligned row
        /// holding the buttons.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder form)
        {
            form.OpenComponent<RadzenStack>(0);
            form.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildFormFields);
            form.CloseComponent();

            form.OpenComponent<RadzenStack>(2);
            form.AddComponentParameter(3, "style", "margin-top:1rem;");
            form.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            form.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            form.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            form.AddComponentParameter(7, "Gap", "0.5rem");
            form.AddComponentParameter(8, "ChildContent", (RenderFragment)BuildFormButtons);
            form.CloseComponent();
        }

        /// <summary>
        /// Sequences 0–10 and 14–16 go to AddFormField regions, and 11–13 are spent on the inline
        /// Thumbs row. That is why numbering resumes at 14 afterwards, so every call in this method
        /// keeps a distinct number.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder fields)
        {
            // Each input gets three things: the current value to show, a setter that writes an
            // edit back into eventAction, and an expression naming the property for the form's
            // validation.
            AddFormField(fields, 0, "Created At", DatePicker("CreatedAt", eventAction.CreatedAt, value => eventAction.CreatedAt = value, () => eventAction.CreatedAt));
            AddFormField(fields, 1, "Updated At", DatePicker("UpdatedAt", eventAction.UpdatedAt, value => eventAction.UpdatedAt = value, () => eventAction.UpdatedAt));
            AddFormField(fields, 2, "Deleted At", DatePicker("DeletedAt", eventAction.DeletedAt, value => eventAction.DeletedAt = value, () => eventAction.DeletedAt));
            AddFormField(fields, 3, "Processed At", DatePicker("ProcessedAt", eventAction.ProcessedAt, value => eventAction.ProcessedAt = value, () => eventAction.ProcessedAt));
            AddFormField(fields, 4, "Created By", TextBox("CreatedBy", eventAction.CreatedBy, value => eventAction.CreatedBy = value, () => eventAction.CreatedBy));
            AddFormField(fields, 5, "Updated By", TextBox("UpdatedBy", eventAction.UpdatedBy, value => eventAction.UpdatedBy = value, () => eventAction.UpdatedBy));
            AddFormField(fields, 6, "Deleted By", TextBox("DeletedBy", eventAction.DeletedBy, value => eventAction.DeletedBy = value, () => eventAction.DeletedBy));
            AddFormField(fields, 7, "Processed By", TextBox("ProcessedBy", eventAction.ProcessedBy, value => eventAction.ProcessedBy = value, () => eventAction.ProcessedBy));
            // Arguments are the loaded rows, the property shown as text, the input name, the
            // selected entity, the total count, the loader the grid calls back, and then the
            // value, setter and expression for the bound key.
            AddFormField(fields, 8, "Type Of Action", DropDown(typeOfActionsForTypeOfActionId, "Name", "TypeOfActionId", typeOfActionsForTypeOfActionIdValue, typeOfActionsForTypeOfActionIdCount, typeOfActionsForTypeOfActionIdLoadData, eventAction.TypeOfActionId, value => eventAction.TypeOfActionId = value, () => eventAction.TypeOfActionId));
            AddFormField(fields, 9, "Event", DropDown(eventsForEventId, "Observation", "EventId", eventsForEventIdValue, eventsForEventIdCount, eventsForEventIdLoadData, eventAction.EventId, value => eventAction.EventId = value, () => eventAction.EventId));
            AddFormField(fields, 10, "Comment", TextBox("Comment", eventAction.Comment, value => eventAction.Comment = value, () => eventAction.Comment));

            // Thumbs is built inline as a label and checkbox row instead of going through
            // AddFormField; a three-to-nine column split places the label beside the checkbox.
            fields.OpenComponent<RadzenRow>(11);
            fields.AddComponentParameter(12, "style", "margin-bottom: 1rem");
            fields.AddComponentParameter(13, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(0);
                row.AddComponentParameter(1, "SizeMD", 3);
                row.AddComponentParameter(2, "ChildContent", (RenderFragment)(label =>
                {
                    label.OpenComponent<RadzenLabel>(0);
                    label.AddComponentParameter(1, "Text", "Thumbs");
                    label.AddComponentParameter(2, "Component", "Thumbs");
                    label.AddComponentParameter(3, "style", "width: 100%");
                    label.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(3);
                row.AddComponentParameter(4, "SizeMD", 9);
                row.AddComponentParameter(5, "ChildContent", (RenderFragment)(checkBox =>
                {
                    checkBox.OpenComponent<RadzenCheckBox<bool?>>(0);
                    checkBox.AddComponentParameter(1, "Name", "Thumbs");
                    checkBox.AddComponentParameter(2, "Value", eventAction.Thumbs);
                    checkBox.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => eventAction.Thumbs = value));
                    checkBox.AddComponentParameter(4, "ValueExpression", (Expression<Func<bool?>>)(() => eventAction.Thumbs));
                    checkBox.CloseComponent();
                }));
                row.CloseComponent();
            }));
            fields.CloseComponent();

            // "Status1" binds StatusIdOld, and "Status" binds StatusId; both show a status's Color
            // as their text.
            AddFormField(fields, 14, "Status1", DropDown(statusesForStatusIdOld, "Color", "StatusIdOld", statusesForStatusIdOldValue, statusesForStatusIdOldCount, statusesForStatusIdOldLoadData, eventAction.StatusIdOld, value => eventAction.StatusIdOld = value, () => eventAction.StatusIdOld));
            AddFormField(fields, 15, "Status", DropDown(statusesForStatusId, "Color", "StatusId", statusesForStatusIdValue, statusesForStatusIdCount, statusesForStatusIdLoadData, eventAction.StatusId, value => eventAction.StatusId = value, () => eventAction.StatusId));
            AddFormField(fields, 16, "File", DropDown(filesForFileId, "HashCode", "FileId", filesForFileIdValue, filesForFileIdCount, filesForFileIdLoadData, eventAction.FileId, value => eventAction.FileId = value, () => eventAction.FileId));
        }

        /// <summary>
        /// Save is a submit-type button, so it reaches FormSubmit through the form's Submit. Cancel
        /// handles Click directly and does not submit the form.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenComponent<RadzenButton>(0);
            buttons.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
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
        }

        /// <summary>
        /// Wrapping each field in its own region gives it a separate sequence space, so the 0–3
        /// numbers used inside never clash with the caller's numbers or with other fields.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddComponentParameter(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that captures value when it is built; BuildFormFields runs on every
        /// render, so the picker always receives the latest property value. TValue must match the
        /// bound property's type, and dates display as MM/dd/yyyy.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => picker =>
        {
            picker.OpenComponent<RadzenDatePicker<TValue>>(0);
            picker.AddComponentParameter(1, "DateFormat", "MM/dd/yyyy");
            picker.AddComponentParameter(2, "style", "display: block; width: 100%");
            picker.AddComponentParameter(3, "Name", name);
            picker.AddComponentParameter(4, "Value", value);
            picker.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            picker.AddComponentParameter(6, "ValueExpression", valueExpression);
            picker.CloseComponent();
        };

        /// <summary>
        /// Same value, setter and expression pattern as DatePicker, fixed to string properties and
        /// rendered as a full-width text box.
        /// </summary>
        private RenderFragment TextBox(string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => textBox =>
        {
            textBox.OpenComponent<RadzenTextBox>(0);
            textBox.AddComponentParameter(1, "style", "display: block; width: 100%");
            textBox.AddComponentParameter(2, "Name", name);
            textBox.AddComponentParameter(3, "Value", value);
            textBox.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            textBox.AddComponentParameter(5, "ValueExpression", valueExpression);
            textBox.CloseComponent();
        };

        /// <summary>
        /// The grid takes rows as a non-generic IEnumerable and writes the chosen row's Id through
        /// setValue, because ValueProperty is "Id". AllowClear lets the user empty the selection,
        /// and every filter, sort or page change calls loadData, which refreshes the data and count
        /// for the next render.
        /// </summary>
        private RenderFragment DropDown<TValue>(IEnumerable data, string textProperty, string name, object selectedValue, int count, Func<LoadDataArgs, Task> loadData, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => dropDown =>
        {
            dropDown.OpenComponent<RadzenDropDownDataGrid<TValue>>(0);
            dropDown.AddComponentParameter(1, "Data", data);
            dropDown.AddComponentParameter(2, "TextProperty", textProperty);
            dropDown.AddComponentParameter(3, "ValueProperty", "Id");
            dropDown.AddComponentParameter(4, "AllowClear", true);
            dropDown.AddComponentParameter(5, "style", "display: block; width: 100%");
            dropDown.AddComponentParameter(6, "Name", name);
            dropDown.AddComponentParameter(7, "SelectedValue", selectedValue);
            dropDown.AddComponentParameter(8, "Count", count);
            dropDown.AddComponentParameter(9, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, loadData));
            dropDown.AddComponentParameter(10, "Value", value);
            dropDown.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            dropDown.AddComponentParameter(12, "ValueExpression", valueExpression);
            dropDown.CloseComponent();
        };
    }
}
