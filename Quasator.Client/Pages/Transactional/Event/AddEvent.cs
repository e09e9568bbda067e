/*
 * Creates an Event from a page that is shown inside a dialog. It starts with a blank Event, fills
 * a type-of-event dropdown grid from the server on demand with filtering and paging, and binds an
 * observation text box. On submit it saves through quasatorService.CreateEvent and closes the
 * dialog with the new event, or shows an alert if saving fails. Files dropped on the upload widget
 * are each posted as multipart data to an upload endpoint, and a line for each file that was sent
 * is listed under the widget. Fields set by the handlers show up at the next render.
 */
namespace Quasator.Client.Pages.Transactional.Event;
using Quasator.Server.Models.quasator;
using MatBlazor;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

using Newtonsoft.Json;

[Authorize]
[Layout(typeof(Quasator.Client.Layout.MainLayout))]
[Route("/add-event")]
public class AddEvent : ComponentBase
{
    /// <summary>
    /// Set only in FormSubmit when saving throws; it drives the Visible parameter of the danger
    /// alert.
    /// </summary>
    protected bool errorVisible;
    /// <summary>
    /// The form model: created in OnInitializedAsync, changed by the ValueChanged callbacks, then
    /// passed to CreateEvent and returned through DialogService.Close.
    /// </summary>
    protected Quasator.Server.Models.quasator.Event _event;

    /// <summary>
    /// The current page of type rows that the dropdown grid shows, replaced on each LoadData call.
    /// </summary>
    protected IEnumerable<Quasator.Server.Models.quasator.TypeOfEvent> typeOfEventsForTypeOfEventId;

    /// <summary>
    /// The total row count, which the grid uses for paging; it is only meaningful when a count was
    /// requested.
    /// </summary>
    protected int typeOfEventsForTypeOfEventIdCount;
    /// <summary>
    /// The row matching _event.TypeOfEventId, passed as SelectedValue so the grid can show the
    /// chosen type's text.
    /// </summary>
    protected Quasator.Server.Models.quasator.TypeOfEvent typeOfEventsForTypeOfEventIdValue;
    protected bool hasChanges = false;



    [Inject]
    protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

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
    /// There is no await here, so the method completes before the first render and _event is never
    /// null when BuildRenderTree reads its properties.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _event = new Quasator.Server.Models.quasator.Event();
    }
    /// <summary>
    /// Called by the dropdown grid whenever it needs a page of data or its filter text changes.
    /// </summary>
    protected async Task typeOfEventsForTypeOfEventIdLoadData(Radzen.LoadDataArgs args)
    {
        try
        {
            // Single quotes are doubled to keep the OData string literal intact, so O'Neil becomes
            // contains(Name, 'O''Neil'); an empty filter gives contains(Name, ''), which matches
            // every name. A total count is only asked for when both Top and Skip are set.
            var typeOfEventsResult = await quasatorService.GetTypeOfEvents(
                filter: $@"contains(Name, '{(string.IsNullOrEmpty(args.Filter) ? "" : args.Filter.Replace("'", "''"))}')",
                orderby: $"{args.OrderBy}",
                expand: null,
                top: args.Top,
                skip: args.Skip,
                count: args.Top != null && args.Skip != null);
            typeOfEventsForTypeOfEventId = typeOfEventsResult.Value.AsODataEnumerable();
            typeOfEventsForTypeOfEventIdCount = typeOfEventsResult.Count;

            // Looks up the row for the current Id so the grid can label the selection; if no row
            // matches, the previous selected value is kept.
            if (!object.Equals(_event.TypeOfEventId, null))
            {
                var typeOfEventsForTypeOfEventIdResult = (await quasatorService.GetTypeOfEvents(filter: $@"Id eq {_event.TypeOfEventId}")).Value.FirstOrDefault();
                if (typeOfEventsForTypeOfEventIdResult != null)
                {
                    typeOfEventsForTypeOfEventIdValue = typeOfEventsForTypeOfEventIdResult;
                }
            }
        }
        catch (System.Exception)
        {
            NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $@"Error", Detail = $"Unable to load TypeOfEvent" });
        }
    }


    /// <summary>
    /// The template form calls this only after validation passes, so Observation is not empty at
    /// this point.
    /// </summary>
    protected async Task FormSubmit()
    {
        try
        {
            await quasatorService.CreateEvent(_event);

            // Hands the saved event back to whoever opened the dialog.
            DialogService.Close(_event);
        }
        catch (System.Exception)
        {
            // Leaves the dialog open; the re-render after the handler shows the alert.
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

    /// <summary>
    /// Display lines for files that were uploaded; each one is rendered as a div under the upload
    /// widget.
    /// </summary>
    private List<string> list = new List<string>();

    /// <summary>
    /// Uploads files one at a time in the order given, buffering each one in memory before posting
    /// it.
    /// </summary>
    private async Task FilesReady(IMatFileUploadEntry[] files)
    {
        try
        {
            foreach (var file in files)
            {

                // A null entry ends the whole method, so the files after it are neither sent nor
                // listed.
                if (file == null)
                {
                    return;
                }
                using (var memoryStream = new MemoryStream())
                {
                    await file.WriteToStreamAsync(memoryStream);
                    // WriteToStreamAsync leaves the position at the end, and StreamContent reads
                    // from the current position, so without this rewind the posted body would be
                    // empty.
                    memoryStream.Position = 0;

                    var route = "https://localhost:5001/file/upload-stream-multipartreader";

                    // A new client per file, disposed when the file's block ends.
                    using var client = new HttpClient();

                    var request = new HttpRequestMessage(HttpMethod.Post,
                        route);

                    using var content = new MultipartFormDataContent();
                    // The part is sent under the form field name "file", with the browser file
                    // name as its filename.
                    content.Add(new StreamContent(memoryStream), "file", file.Name);

                    request.Content = content;

                    using var response = await client.SendAsync(request);
                    // Any status that is not a success throws, which skips the list entry and
                    // reaches the catch.
                    response.EnsureSuccessStatusCode();

                    var value = await response.Content.ReadAsStringAsync();
                    JsonConvert.DeserializeObject<Quasator.Server.Models.quasator.File>(value);
                }

                // Added only after the server accepted the file, for example "Name: a.txt - Size:
                // 1024".
                list.Add($"Name: {file.Name} - Size: {file.Size}");
            }
        }
        catch (System.Exception)
        {
            // An upload that fails stops the files after it and is reported, and the list keeps
            // the files sent before it.
            NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $@"Error", Detail = $"Unable to upload file" });
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, "Add Event");
        }));
        builder.CloseComponent();

        builder.OpenComponent<RadzenColumn>(4);
        builder.AddComponentParameter(5, "SizeMD", (int?)12);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
        {
            column.OpenComponent<RadzenAlert>(7);
            column.AddComponentParameter(8, "Shade", Radzen.Shade.Lighter);
            column.AddComponentParameter(9, "Variant", Radzen.Variant.Flat);
            column.AddComponentParameter(10, "Size", Radzen.AlertSize.Small);
            column.AddComponentParameter(11, "AlertStyle", Radzen.AlertStyle.Danger);
            // Bound to errorVisible, so the alert only appears after a failed save.
            column.AddComponentParameter(12, "Visible", errorVisible);
            column.AddAttribute(13, "ChildContent", (RenderFragment)(alert =>
            {
                alert.AddContent(14, "Cannot save Event");
            }));
            column.CloseComponent();

            column.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.quasator.Event>>(16);
            column.AddComponentParameter(17, "Data", _event);
            // The form is hidden when either there is no model or canEdit is false.
            column.AddComponentParameter(18, "Visible", _event != null && canEdit);
            column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.quasator.Event>(this, FormSubmit));
            column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<RadzenStack>(21);
                form.AddAttribute(22, "ChildContent", (RenderFragment)(fields =>
                {
                    fields.OpenComponent<RadzenFormField>(23);
                    fields.AddComponentParameter(24, "Text", "Type Of Event");
                    fields.AddComponentParameter(25, "Variant", Radzen.Variant.Outlined);
                    fields.AddAttribute(26, "ChildContent", (RenderFragment)(field =>
                    {
                        // The grid holds the long Id (ValueProperty) and displays Name
                        // (TextProperty); its rows come only through LoadData.
                        field.OpenComponent<RadzenDropDownDataGrid<long>>(27);
                        field.AddComponentParameter(28, "Data", typeOfEventsForTypeOfEventId);
                        field.AddComponentParameter(29, "TextProperty", "Name");
                        field.AddComponentParameter(30, "ValueProperty", "Id");
                        field.AddComponentParameter(31, "AllowClear", true);
                        field.AddComponentParameter(32, "style", "display: block; width: 100%");
                        field.AddComponentParameter(33, "Name", "TypeOfEventId");
                        field.AddComponentParameter(34, "SelectedValue", typeOfEventsForTypeOfEventIdValue);
                        field.AddComponentParameter(35, "Count", typeOfEventsForTypeOfEventIdCount);
                        field.AddComponentParameter(36, "LoadData", EventCallback.Factory.Create<Radzen.LoadDataArgs>(this, typeOfEventsForTypeOfEventIdLoadData));
                        // Value, ValueChanged and ValueExpression together form the two-way
                        // binding; ValueExpression tells the EditContext which field is being
                        // validated.
                        field.AddComponentParameter(37, "Value", _event.TypeOfEventId);
                        field.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<long>(this, value => { _event.TypeOfEventId = value; }));
                        field.AddComponentParameter(39, "ValueExpression", (Expression<Func<long>>)(() => _event.TypeOfEventId));
                        field.CloseComponent();
                    }));
                    fields.CloseComponent();

                    fields.OpenComponent<RadzenFormField>(41);
                    fields.AddComponentParameter(42, "Text", "Observation");
                    fields.AddComponentParameter(43, "Variant", Radzen.Variant.Outlined);
                    fields.AddAttribute(44, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<RadzenTextBox>(45);
                        field.AddComponentParameter(46, "style", "display: block; width: 100%");
                        field.AddComponentParameter(47, "Name", "Observation");
                        field.AddComponentParameter(48, "Value", _event.Observation);
                        field.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _event.Observation = value; }));
                        field.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => _event.Observation));
                        field.CloseComponent();
                    }));
                    fields.AddAttribute(51, "Helper", (RenderFragment)(helper =>
                    {
                        // Finds its target through the Name "Observation" set on the text box
                        // above.
                        helper.OpenComponent<RadzenRequiredValidator>(52);
                        helper.AddComponentParameter(53, "Component", "Observation");
                        helper.AddComponentParameter(54, "Text", "Observation is required");
                        helper.CloseComponent();
                    }));
                    fields.CloseComponent();

                    fields.OpenComponent<MatFileUpload>(56);
                    fields.AddComponentParameter(57, "OnChange", EventCallback.Factory.Create<IMatFileUploadEntry[]>(this, FilesReady));
                    fields.AddComponentParameter(58, "Label", "Drop a single file here or Browse");
                    fields.CloseComponent();

                    // Every entry reuses sequence numbers 59 and 61; the renderer matches loop
                    // output by position, so these must stay constant literals and not be computed
                    // per item.
                    foreach (string entry in list)
                    {
                        fields.OpenElement(59, "div");
                        fields.AddContent(61, entry);
                        fields.CloseElement();
                    }
                }));
                form.CloseComponent();

                form.OpenComponent<RadzenStack>(63);
                form.AddComponentParameter(64, "style", "margin-top:1rem;");
                form.AddComponentParameter(65, "Orientation", Radzen.Orientation.Horizontal);
                form.AddComponentParameter(66, "AlignItems", Radzen.AlignItems.Center);
                form.AddComponentParameter(67, "JustifyContent", Radzen.JustifyContent.End);
                form.AddComponentParameter(68, "Gap", "0.5rem");
                form.AddAttribute(69, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenButton>(70);
                    buttons.AddComponentParameter(71, "ButtonStyle", Radzen.ButtonStyle.Primary);
                    // A submit-type button, so clicking it runs the form's validation and then
                    // FormSubmit.
                    buttons.AddComponentParameter(72, "ButtonType", Radzen.ButtonType.Submit);
                    buttons.AddComponentParameter(73, "Icon", "save");
                    buttons.AddComponentParameter(74, "Text", "Save");
                    buttons.AddComponentParameter(75, "Variant", Radzen.Variant.Flat);
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(77);
                    buttons.AddComponentParameter(78, "ButtonStyle", Radzen.ButtonStyle.Light);
                    buttons.AddComponentParameter(79, "Text", "Cancel");
                    buttons.AddComponentParameter(80, "Variant", Radzen.Variant.Flat);
                    buttons.AddComponentParameter(81, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            column.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
