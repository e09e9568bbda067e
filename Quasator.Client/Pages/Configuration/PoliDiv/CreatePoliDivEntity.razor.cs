/*
 * Backs a dialog form that creates a PoliDivEntity, with two Radzen lookup lists for choosing its
 * parent entity and its PoliDiv. SetParametersAsync builds a fresh entity on each parameter pass
 * and seeds its ParentId and PoliDivId from the incoming parameters, such as the two route
 * segments. The two LoadData handlers page and filter the lookup lists through quasatorService.
 * They also fetch the currently chosen item by Id so it can be shown as selected. FormSubmit posts
 * the entity and closes the dialog with it, while CancelButtonClick closes it with null, so the
 * opener can tell the two outcomes apart.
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
    [Microsoft.AspNetCore.Components.Route("/create-poli-div-entity")]
    [Microsoft.AspNetCore.Components.Route("/create-poli-div-entity/{ParentId:long}/{PoliDivId:long}")]
    public partial class CreatePoliDivEntity
    {
        /// <summary>
        /// Set to true only by FormSubmit, when the create call throws.
        /// </summary>
        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity;

        /// <summary>
        /// Current page of candidate parents; it is rewritten on each
        /// poliDivEntitiesForParentIdLoadData call, together with the count below.
        /// </summary>
        protected IEnumerable<Quasator.Server.Models.quasator.PoliDivEntity> poliDivEntitiesForParentId;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDiv> poliDivsForPoliDivId;

        protected int poliDivEntitiesForParentIdCount;
        /// <summary>
        /// The parent entity found by the form's ParentId, held apart from the paged list so the
        /// selection survives paging and filtering.
        /// </summary>
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntitiesForParentIdValue;

        protected int poliDivsForPoliDivIdCount;
        protected Quasator.Server.Models.quasator.PoliDiv poliDivsForPoliDivIdValue;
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

        [Parameter]
        public long? ParentId { get; set; }

        [Parameter]
        public long? PoliDivId { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // A new entity is made on every parameter pass, before base.SetParametersAsync, so
            // only parameters present in this pass are seeded; an absent one leaves its field at
            // its default.
            poliDivEntity = new Quasator.Server.Models.quasator.PoliDivEntity();
            if (parameters.TryGetValue<long?>(nameof(ParentId), out var parentIdValue))
            {
                poliDivEntity.ParentId = parentIdValue;
            }
            if (parameters.TryGetValue<long?>(nameof(PoliDivId), out var poliDivIdValue))
            {
                poliDivEntity.PoliDivId = poliDivIdValue;
            }

            // Runs after seeding so the component's own properties are assigned and the normal
            // lifecycle continues.
            await base.SetParametersAsync(parameters);
        }
        protected async Task poliDivEntitiesForParentIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // Single quotes in the typed text are doubled to stay inside the OData string
                // literal, e.g. O'Neil becomes contains(Name, 'O''Neil'), and an empty filter
                // yields contains(Name, ''). A total count is requested only when both Top and
                // Skip are set.
                var result = await quasatorService.GetPoliDivEntities(filter: $"contains(Name, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivEntitiesForParentId = result.Value.AsODataEnumerable();
                poliDivEntitiesForParentIdCount = result.Count;
                if (!object.Equals(poliDivEntity.ParentId, null))
                {
                    // A second query fetches the chosen parent by Id, so the list can show it even
                    // when it is not on the current page; if nothing matches, the previous value
                    // is kept.
                    var associatedItem = (await quasatorService.GetPoliDivEntities(filter: $"Id eq {poliDivEntity.ParentId}")).Value.FirstOrDefault();

                    if (associatedItem != null)
                    {
                        poliDivEntitiesForParentIdValue = associatedItem;
                    }
                }
            }
            catch (System.Exception)
            {
                // A failure in either query ends here, and the fields keep whatever was assigned
                // before it.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to load PoliDivEntity1" });
            }
        }

        protected async Task poliDivsForPoliDivIdLoadData(Radzen.LoadDataArgs args)
        {
            try
            {
                // Same paging, counting and quote doubling as the parent lookup, but matched on
                // Code.
                var result = await quasatorService.GetPoliDivs(filter: $"contains(Code, '{(!string.IsNullOrEmpty(args.Filter) ? args.Filter.Replace("'", "''") : "")}')", orderby: $"{args.OrderBy}", top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivsForPoliDivId = result.Value.AsODataEnumerable();
                poliDivsForPoliDivIdCount = result.Count;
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
                // The dialog closes with the entity only after the create call returns; if it
                // throws, the dialog stays open.
                await quasatorService.CreatePoliDivEntity(poliDivEntity);
                DialogService.Close(poliDivEntity);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Null tells the opener that nothing was created.
            DialogService.Close(null);
        }
    }
}
