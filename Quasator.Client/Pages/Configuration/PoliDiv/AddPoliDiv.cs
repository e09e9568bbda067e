/*
 * A Blazor page, routed at /add-poli-div for signed-in users, that collects the fields of a new
 * PoliDiv and creates it through quasatorService. OnInitializedAsync gives the form an empty
 * record. Each input in BuildRenderTree writes its ValueChanged result straight into that record,
 * so at submit time poliDiv already holds what the user typed. The parent dropdown fetches pages
 * of existing records on demand through poliDivsForParentIdLoadData, which fills the list, count
 * and selected-item fields the dropdown reads back. Save creates the record and closes the dialog
 * with it, a failed save shows the alert instead, and Cancel closes with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using MatBlazor;
using Quasator.Client;
using Quasator.Server.Models.quasator;

namespace Quasator.Client.Pages.Configuration.PoliDiv
{
    /// <summary>
    /// Requires an authenticated user, renders inside MainLayout and answers the /add-poli-div
    /// route.
    /// </summary>
    [Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(Layout.MainLayout))]
    [Route("/add-poli-div")]
    public class AddPoliDiv : ComponentBase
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

        /// <summary>
        /// Used both for the parent lookups and for the final create call.
        /// </summary>
        [Inject]
        public quasatorService quasatorService { get; set; }

    
        /// <summary>
        /// Runs before the first render with no await, so poliDiv is set before BuildRenderTree
        /// reads poliDiv.ParentId, Name and the other properties without a null check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            poliDiv = new Quasator.Server.Models.quasator.PoliDiv();
        }
        /// <summary>
        /// Drives the alert's Visible flag. Only FormSubmit's failure branch sets it, and nothing
        /// in this class sets it back to false.
        /// </summary>
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.PoliDiv poliDiv;

        /// <summary>
        /// The current page of candidate parents shown by the dropdown. Each LoadData call replaces
        /// it.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.PoliDiv> poliDivsForParentId;

        /// <summary>
        /// The server-side total used by the dropdown for paging. It is asked for only when the
        /// dropdown passes both Top and Skip.
        /// </summary>
        protected int poliDivsForParentIdCount;
        /// <summary>
        /// The record whose Id equals poliDiv.ParentId, passed as SelectedValue so the dropdown can
        /// show its Name even when that record is not on the loaded page.
        /// </summary>
        protected Quasator.Server.Models.quasator.PoliDiv poliDivsForParentIdValue;

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Called by the dropdown's LoadData with its search text, sort and paging. For example,
        /// Top=10 and Skip=20 fetch the third page of ten with a total count. A second query then
        /// resolves the chosen parent.
        /// </summary>
        protected async Task poliDivsForParentIdLoadData(LoadDataArgs args)
        {
            try
            {
                // The user's filter text goes inside a single-quoted OData string literal, so each
                // quote is doubled to stay part of the value; for example, O'Brien becomes
                // O''Brien. An empty or null filter becomes contains(Name, ''). The search matches
                // Name, the property the dropdown shows.
                var result = await quasatorService.GetPoliDivs(filter: $@"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                // The list and count are assigned only after the request returns, so a failed
                // request leaves the previous page in place.
                poliDivsForParentId = result.Value.AsODataEnumerable();
                poliDivsForParentIdCount = result.Count;

                // Skipped while no parent is chosen, because a null long? compares equal to null.
                // With ParentId 42 the follow-up filter is "Id eq 42". If no record matches,
                // poliDivsForParentIdValue keeps whatever it held before.
                if (!object.Equals(poliDiv.ParentId, null))
                {
                    var resultForParentId = await quasatorService.GetPoliDivs(filter:$"Id eq {poliDiv.ParentId}");
                    if (resultForParentId.Value.FirstOrDefault() != null)
                    {
                        poliDivsForParentIdValue = resultForParentId.Value.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception from either query ends up here as an error toast. If the first
                // query succeeded and the second failed, the new page stays loaded but the
                // selected item is not refreshed.
                NotificationService.Notify(new NotificationMessage(){ Severity = NotificationSeverity.Error, Summary = $@"Error", Detail = $"Unable to load PoliDiv1"});
            }
        }

        /// <summary>
        /// The form's Submit callback. No copying is needed because the inputs have already written
        /// into poliDiv. On success the dialog is closed with the record as its result for whoever
        /// opened it. On an exception the dialog stays open with the alert shown, so the user can
        /// fix the input and press Save again.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await quasatorService.CreatePoliDiv(poliDiv);
                DialogService.Close(poliDiv);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closing with null lets the opener tell a cancel apart from a successful save, which
        /// returns the record.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// A hand-built render tree. Each sequence number is a fixed literal that must stay unique
        /// and unchanged for its call site, so Blazor's diff can match frames between renders. When
        /// adding or moving components, give them new literal numbers rather than computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Add PoliDiv");
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddAttribute(7, "Shade", Shade.Lighter);
                column.AddAttribute(8, "Variant", Variant.Flat);
                column.AddAttribute(9, "Size", AlertSize.Small);
                column.AddAttribute(10, "AlertStyle", AlertStyle.Danger);
                // errorVisible is read at render time. The re-render that follows FormSubmit's
                // event handler is what makes the alert appear.
                column.AddAttribute(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddContent(13, "Cannot save PoliDiv");
                }));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<Quasator.Server.Models.quasator.PoliDiv>>(14);
                column.AddAttribute(15, "Data", poliDiv);
                column.AddAttribute(16, "Visible", poliDiv != null);
                // The callback is created with this as receiver, so the component re-renders once
                // FormSubmit finishes and picks up errorVisible.
                column.AddAttribute(17, "Submit", EventCallback.Factory.Create<Quasator.Server.Models.quasator.PoliDiv>(this, FormSubmit));
                // The EditContext parameter is not used. The fields bind to poliDiv directly.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(21);
                        fields.AddAttribute(22, "Text", "Poli Div1");
                        fields.AddAttribute(23, "Variant", Variant.Outlined);
                        fields.AddAttribute(24, "ChildContent", (RenderFragment)(field =>
                        {
                            // The value is the chosen parent's Id, taken from the Id property of
                            // each row, while Name is the text shown. AllowClear lets the user set
                            // ParentId back to null.
                            field.OpenComponent<RadzenDropDownDataGrid<long?>>(25);
                            field.AddAttribute(26, "Data", poliDivsForParentId);
                            field.AddAttribute(27, "TextProperty", "Name");
                            field.AddAttribute(28, "ValueProperty", "Id");
                            field.AddAttribute(29, "AllowClear", true);
                            field.AddAttribute(30, "style", "display: block; width: 100%");
                            field.AddAttribute(31, "Name", "ParentId");
                            field.AddAttribute(32, "SelectedValue", poliDivsForParentIdValue);
                            field.AddAttribute(33, "Count", poliDivsForParentIdCount);
                            // The dropdown raises LoadData when it needs data, for example when it
                            // opens, when the search text changes or when the page changes. This
                            // fills Data and Count above.
                            field.AddAttribute(34, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, poliDivsForParentIdLoadData));
                            field.AddAttribute(35, "Value", poliDiv.ParentId);
                            // ValueChanged stores the pick in the record. ValueExpression tells
                            // the form's validation which model property this input edits.
                            field.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<long?>(this, value => poliDiv.ParentId = value));
                            field.AddAttribute(37, "ValueExpression", (Expression<Func<long?>>)(() => poliDiv.ParentId));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(38);
                        fields.AddAttribute(39, "Text", "Name");
                        fields.AddAttribute(40, "Variant", Variant.Outlined);
                        fields.AddAttribute(41, "ChildContent", (RenderFragment)(field =>
                        {
                            // Its Name, "Name", is the key the required validator below uses to
                            // find this input.
                            field.OpenComponent<RadzenTextBox>(42);
                            field.AddAttribute(43, "style", "display: block; width: 100%");
                            field.AddAttribute(44, "Name", "Name");
                            field.AddAttribute(45, "Value", poliDiv.Name);
                            field.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => poliDiv.Name = value));
                            field.AddAttribute(47, "ValueExpression", (Expression<Func<string>>)(() => poliDiv.Name));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(48, "Helper", (RenderFragment)(helper =>
                        {
                            // Finds its input through Component="Name" and shows the message while
                            // that box is empty. Renaming the textbox's Name without updating this
                            // breaks the link.
                            helper.OpenComponent<RadzenRequiredValidator>(49);
                            helper.AddAttribute(50, "Component", "Name");
                            helper.AddAttribute(51, "Text", "Name is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(52);
                        fields.AddAttribute(53, "Text", "Code");
                        fields.AddAttribute(54, "Variant", Variant.Outlined);
                        fields.AddAttribute(55, "ChildContent", (RenderFragment)(field =>
                        {
                            // Code has no validator, so it may be saved as null or empty.
                            field.OpenComponent<RadzenTextBox>(56);
                            field.AddAttribute(57, "style", "display: block; width: 100%");
                            field.AddAttribute(58, "Name", "Code");
                            field.AddAttribute(59, "Value", poliDiv.Code);
                            field.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => poliDiv.Code = value));
                            field.AddAttribute(61, "ValueExpression", (Expression<Func<string>>)(() => poliDiv.Code));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(62);
                        fields.AddAttribute(63, "Text", "Lat");
                        fields.AddAttribute(64, "Variant", Variant.Outlined);
                        fields.AddAttribute(65, "ChildContent", (RenderFragment)(field =>
                        {
                            // Nullable numeric: leaving the box empty keeps Lat null rather than
                            // zero.
                            field.OpenComponent<RadzenNumeric<double?>>(66);
                            field.AddAttribute(67, "style", "display: block; width: 100%");
                            field.AddAttribute(68, "Name", "Lat");
                            field.AddAttribute(69, "Value", poliDiv.Lat);
                            field.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => poliDiv.Lat = value));
                            field.AddAttribute(71, "ValueExpression", (Expression<Func<double?>>)(() => poliDiv.Lat));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(72);
                        fields.AddAttribute(73, "Text", "Lng");
                        fields.AddAttribute(74, "Variant", Variant.Outlined);
                        fields.AddAttribute(75, "ChildContent", (RenderFragment)(field =>
                        {
                            // Same nullable binding as Lat, writing into poliDiv.Lng.
                            field.OpenComponent<RadzenNumeric<double?>>(76);
                            field.AddAttribute(77, "style", "display: block; width: 100%");
                            field.AddAttribute(78, "Name", "Lng");
                            field.AddAttribute(79, "Value", poliDiv.Lng);
                            field.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<double?>(this, value => poliDiv.Lng = value));
                            field.AddAttribute(81, "ValueExpression", (Expression<Func<double?>>)(() => poliDiv.Lng));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(82);
                    form.AddAttribute(83, "style", "margin-top:1rem;");
                    form.AddAttribute(84, "Orientation", Orientation.Horizontal);
                    form.AddAttribute(85, "AlignItems", AlignItems.Center);
                    form.AddAttribute(86, "JustifyContent", JustifyContent.End);
                    form.AddAttribute(87, "Gap", "0.5rem");
                    form.AddAttribute(88, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(89);
                        buttons.AddAttribute(90, "ButtonStyle", ButtonStyle.Primary);
                        // A submit-type button, so clicking it goes through the form's validation
                        // before Submit calls FormSubmit.
                        buttons.AddAttribute(91, "ButtonType", ButtonType.Submit);
                        buttons.AddAttribute(92, "Icon", "save");
                        buttons.AddAttribute(93, "Text", "Save");
                        buttons.AddAttribute(94, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(95);
                        buttons.AddAttribute(96, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddAttribute(97, "Text", "Cancel");
                        buttons.AddAttribute(98, "Variant", Variant.Flat);
                        // A plain click handler rather than a submit, so Cancel closes the dialog
                        // without running validation or saving.
                        buttons.AddAttribute(99, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
