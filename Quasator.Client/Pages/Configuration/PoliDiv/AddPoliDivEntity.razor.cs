/*
 * A Blazor page, also closed through DialogService, that builds a new PoliDivEntity, lets the user
 * pick a parent entity and a PoliDiv from server-paged lookups, and saves it through
 * quasatorService. SetParametersAsync creates the entity and copies any supplied ParentId and
 * PoliDivId into it before the base call. The two LoadData handlers fetch one page of candidates
 * filtered by Name or Code, then look up the currently chosen record by Id into the matching Value
 * field. FormSubmit creates the entity and closes the dialog with it, while CancelButtonClick
 * closes with null.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Quasator.Client;
using Quasator.Client.Layout;
using Quasator.Client.Pages;
using Quasator.Server;
using Quasator.Server.Models.quasator;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages.Configuration.PoliDiv
{
    [Authorize]
    [Route("/add-poli-div-entity")]
    public partial class AddPoliDivEntity
    {
        [Inject]
        protected SecurityService Security { get; set; }

        protected bool errorVisible;
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDivEntity> poliDivEntitiesForParentId;

        protected IEnumerable<Quasator.Server.Models.quasator.PoliDiv> poliDivsForPoliDivId;

        /// <summary>
        /// Total row count reported by the server for the parent lookup, kept apart from the single
        /// loaded page.
        /// </summary>
        protected int poliDivEntitiesForParentIdCount;
        protected Quasator.Server.Models.quasator.PoliDivEntity poliDivEntitiesForParentIdValue;

        protected int poliDivsForPoliDivIdCount;
        protected Quasator.Server.Models.quasator.PoliDiv poliDivsForPoliDivIdValue;

        /// <summary>
        /// Set in SetParametersAsync to whether the parameter was supplied at all, even when it was
        /// supplied as null.
        /// </summary>
        private bool hasParentIdValue = false;
        private bool hasPoliDivIdValue = false;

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

        protected override async Task OnInitializedAsync()
        {
        }

        protected async Task poliDivEntitiesForParentIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Single quotes are doubled, as OData string literals require, so a filter of
                // O'Neil becomes contains(Name, 'O''Neil'). An empty filter yields contains(Name,
                // ''), which matches every name. A count is requested only when both Top and Skip
                // are set.
                var resultForParentId = await quasatorService.GetPoliDivEntities(filter: $"contains(Name, '{(string.IsNullOrEmpty(args.Filter)? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", expand: null, top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivEntitiesForParentId = resultForParentId.Value.AsODataEnumerable();
                poliDivEntitiesForParentIdCount = resultForParentId.Count;

                // When a parent is already chosen, it is fetched by Id so the selected value is
                // available even if it is not on the loaded page.
                if (!object.Equals(poliDivEntity.ParentId, null))
                {
                    var valueResultForParentId = await quasatorService.GetPoliDivEntities(filter: $"Id eq {poliDivEntity.ParentId}", expand: null, orderby: null, top: null, skip: null, count: null);
                    var valueForParentId = valueResultForParentId.Value.FirstOrDefault();
                    if (valueForParentId != null)
                    {
                        poliDivEntitiesForParentIdValue = valueForParentId;
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure in either query is only reported. The list and count keep whatever
                // they held before.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load PoliDivEntity1" });
            }
        }

        protected async Task poliDivsForPoliDivIdLoadData(LoadDataArgs args)
        {
            try
            {
                // Same paging and quote escaping as the parent lookup, but filtered on Code.
                var resultForPoliDivId = await quasatorService.GetPoliDivs(filter: $"contains(Code, '{(string.IsNullOrEmpty(args.Filter)? "" : args.Filter.Replace("'", "''"))}')", orderby: $"{args.OrderBy}", expand: null, top: args.Top, skip: args.Skip, count: args.Top != null && args.Skip != null);
                poliDivsForPoliDivId = resultForPoliDivId.Value.AsODataEnumerable();
                poliDivsForPoliDivIdCount = resultForPoliDivId.Count;

                if (!object.Equals(poliDivEntity.PoliDivId, null))
                {
                    var valueResultForPoliDivId = await quasatorService.GetPoliDivs(filter: $"Id eq {poliDivEntity.PoliDivId}", expand: null, orderby: null, top: null, skip: null, count: null);
                    var valueForPoliDivId = valueResultForPoliDivId.Value.FirstOrDefault();
                    if (valueForPoliDivId != null)
                    {
                        poliDivsForPoliDivIdValue = valueForPoliDivId;
                    }
                }
            }
            catch (System.Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to load PoliDiv" });
            }
        }

        protected async Task FormSubmit()
        {
            try
            {
                // If the create call throws, Close is never reached. The dialog stays open and
                // errorVisible is raised instead.
                await quasatorService.CreatePoliDivEntity(poliDivEntity);
                DialogService.Close(poliDivEntity);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the caller tell a cancel apart from a created entity.
            DialogService.Close(null);
        }
        [Parameter]
        public long? ParentId { get; set; }

        [Parameter]
        public long? PoliDivId { get; set; }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Each parameter pass replaces the entity, so values entered before a later pass are
            // dropped. It must exist before the base call renders, because both LoadData handlers
            // dereference it.
            poliDivEntity = new Quasator.Server.Models.quasator.PoliDivEntity();
            
            // TryGetValue tells an absent parameter apart from one passed as null. Only a passed
            // value is copied into the entity.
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
            
            // The base call assigns the [Parameter] properties and, on the first pass, runs
            // initialization and rendering.
            await base.SetParametersAsync(parameters);
        }
    }
}
