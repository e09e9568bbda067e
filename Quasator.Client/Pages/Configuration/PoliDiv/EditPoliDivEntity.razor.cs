/*
 * Backs a dialog form that edits the PoliDivEntity chosen by the Id parameter, with the same
 * paged, filtered Radzen lookups for its parent entity and its PoliDiv as the create form. In the
 * Blazor lifecycle, SetParametersAsync runs first and puts a new entity seeded from ParentId and
 * PoliDivId in place. OnInitializedAsync then replaces it with the stored entity fetched by Id.
 * The LoadData handlers read ParentId and PoliDivId from whichever entity is current at that
 * moment to find the selected items. FormSubmit sends the entity under Id and closes the dialog
 * with it, while cancel closes it with null.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using Microsoft.JSInterop;
using Quasator.Client;
using Quasator.Client.Pages.Configuration.PoliDiv;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using Quasator.Server.Models.quasator;

namespace Quasator.Client.Pages.Configuration.PoliDiv
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Layout(typeof(Quasator.Client.Layout.MainLayout))]
    [Microsoft.AspNetCore.Components.Route("/edit-poli-div-entity")]
    public partial class EditPoliDivEntity
    {
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDivEntity> poliDivEntitiesForParentId;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDiv> poliDivsForPoliDivId;

        protected int poliDivEntitiesForParentIdCount;
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntitiesForParentIdValue;

        protected int poliDivsForPoliDivIdCount;
        protected Quasator.Server.Models.quasator.PoliDiv poliDivsForPoliDivIdValue;

        /// <summary>
        /// Record whether ParentId and PoliDivId were present in the latest parameter pass.
        /// </summary>
        private bool hasParentIdValue;
        private bool hasPoliDivIdValue;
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
        /// Key used both to load the entity and to send the update.
        /// </summary>
        [Parameter]

        public long Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Runs once, after the first SetParametersAsync, so the fetched entity, with its own
            // ParentId and PoliDivId, replaces the seeded one; the null first argument is passed
            // through as it stands.
            poliDivEntity = await quasatorService.GetPoliDivEntityById(null, Id);
        }
        protected async Task poliDivEntitiesForParentIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // Quotes in the typed text are doubled for the OData literal, e.g. O'Neil becomes
                // 'O''Neil'; a total count is requested only when both Top and Skip are set.
                var result = await quasatorService.GetPoliDivEntities(filter: $"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivEntitiesForParentId = result.Value.AsODataEnumerable();
                poliDivEntitiesForParentIdCount = result.Count;
                if (!object.Equals(poliDivEntity.ParentId, null))
                {
                    // Looks up the current parent by Id so the lookup can show it as selected even
                    // off the current page; if nothing is found, the earlier value stays.
                    var associatedItem = (await quasatorService.GetPoliDivEntities(filter: $"Id eq {poliDivEntity.ParentId}")).Value.FirstOrDefault();

                    if (associatedItem != null)
                    {
                        poliDivEntitiesForParentIdValue = associatedItem;
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure in either query is reported here, and the fields keep what was
                // assigned before it.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to load PoliDivEntity1" });
            }
        }

        protected async Task poliDivsForPoliDivIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // Same paging and quote doubling as the parent lookup, but matched on Code.
                var result = await quasatorService.GetPoliDivs(filter: $"contains(Code, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivsForPoliDivId = result.Value.AsODataEnumerable();
                poliDivsForPoliDivIdCount = result.Count;
                // If the entity has no PoliDivId, no selection lookup is made and
                // poliDivsForPoliDivIdValue keeps its previous value.
                if (!object.Equals(poliDivEntity.PoliDivId, null))
                {
                    var associatedItem = (await quasatorService.GetPoliDivs(filter: $"Id eq {poliDivEntity.PoliDivId}")).Value.FirstOrDefault();

                    if (associatedItem != null)
                    {
                        poliDivsForPoliDivIdValue = associatedItem;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to load PoliDiv" });
            }
        }
        protected async Task FormSubmit()
        {
            try
            {
                // The update goes under the Id parameter rather than a key read from the entity.
                // The dialog closes with the edited entity only on success; otherwise errorVisible
                // is set and the dialog stays open.
                await quasatorService.UpdatePoliDivEntity(Id, poliDivEntity);
                DialogService.Close(poliDivEntity);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Null tells the opener that nothing was saved.
            DialogService.Close(null);
        }

        [Parameter]
        public long? ParentId { get; set; }

        [Parameter]
        public long? PoliDivId { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Each parameter pass builds a new entity before base.SetParametersAsync; on the first
            // pass OnInitializedAsync then overwrites it, so the seeded values last only until
            // that fetch completes.
            poliDivEntity = new Quasator.Server.Models.quasator.PoliDivEntity();
            hasParentIdValue = parameters.TryGetValue<long?>(nameof(ParentId), out var parentIdValue);
            if (hasParentIdValue)
            {
                poliDivEntity.ParentId = parentIdValue;
            }
            hasPoliDivIdValue = parameters.TryGetValue<long?>(nameof(PoliDivId), out var poliDivIdValue);
            if (hasPoliDivIdValue)
            {
                poliDivEntity.PoliDivId = poliDivIdValue;
            }

            // Called last so the component properties, Id included, are set before initialization
            // fetches the entity.
            await base.SetParametersAsync(parameters);
        }
    }
}
