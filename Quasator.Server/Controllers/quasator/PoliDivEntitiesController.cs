/*
 * Exposes the PoliDivEntities set of quasatorContext as an OData endpoint with list, single
 * lookup, create, replace, patch and delete actions, all working through one injected context.
 * Reads return unexecuted queries so that EnableQuery applies the client's filtering, ordering and
 * expansion. After a save, the create, replace and patch actions query the row again and append an
 * $expand for PoliDivEntity1 and PoliDiv to the request. The EnableQuery filter runs after the
 * action returns, so that response arrives with both related entities filled in. Partial hooks can
 * reshape read queries or alter an entity before it is staged, and any exception in a write
 * becomes a 400 that carries the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData.Deltas;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Quasator.Server.Data;
using Quasator.Server.Models.quasator;

namespace Quasator.Server.Controllers.quasator
{
    [Route("odata/quasator/PoliDivEntities")]
    public partial class PoliDivEntitiesController : ODataController
    {
        /// <summary>
        /// Injected per controller instance; one instance serves every action of a request.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public PoliDivEntitiesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }

        [HttpGet]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<Quasator.Server.Models.quasator.PoliDivEntity> GetPoliDivEntities()
        {
            var items = this.context.PoliDivEntities.AsQueryable<Quasator.Server.Models.quasator.PoliDivEntity>();
            // The hook may swap in a narrower query; EnableQuery then applies the request's
            // options on top of whatever it returns.
            this.OnPoliDivEntitiesRead(ref items);

            return items;
        }

        partial void OnPoliDivEntitiesRead(ref IQueryable<Quasator.Server.Models.quasator.PoliDivEntity> items);

        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/PoliDivEntities(Id={Id})")]
        public SingleResult<Quasator.Server.Models.quasator.PoliDivEntity> GetPoliDivEntity(long key)
        {
            // An empty match comes back as 404 through SingleResult under EnableQuery.
            var items = this.context.PoliDivEntities.Where(i => i.Id == key);
            OnPoliDivEntityGet(ref items);
            return SingleResult.Create(items);
        }
        partial void OnPoliDivEntityGet(ref IQueryable<Quasator.Server.Models.quasator.PoliDivEntity> items);

        partial void OnPoliDivEntityDeleted(Quasator.Server.Models.quasator.PoliDivEntity item);

        [HttpDelete("/odata/quasator/PoliDivEntities(Id={Id})")]
        public IActionResult DeletePoliDivEntity(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // An unknown key answers 400 with no model errors, and the hook is not called.
                var item = context.PoliDivEntities
                    .Where(i => i.Id == key)
                    .FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // The hook sees the entity before removal; whether related rows are also removed
                // depends on the model's delete configuration, not on this action.
                OnPoliDivEntityDeleted(item);
                this.context.PoliDivEntities.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnPoliDivEntityUpdated(Quasator.Server.Models.quasator.PoliDivEntity item);

        [HttpPut("/odata/quasator/PoliDivEntities(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutPoliDivEntity(long key, [FromBody]Quasator.Server.Models.quasator.PoliDivEntity item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The URL key and the body Id must agree. Because Update marks every property
                // modified, properties missing from the body overwrite stored values with
                // defaults.
                if (item == null || (item.Id != key))
                    return BadRequest();

                OnPoliDivEntityUpdated(item);
                this.context.PoliDivEntities.Update(item);
                this.context.SaveChanges();

                // Queried again so the response reflects the stored row and can be shaped by
                // EnableQuery.
                var itemToReturn = this.context.PoliDivEntities.Where(i => i.Id == key);
                
                // Must be set before returning, because EnableQuery reads the query string after
                // the action. The appended $expand follows any options the client already sent, so
                // the reply carries PoliDivEntity1 and PoliDiv even when the client asked for
                // neither. DELETE and the GET actions add no expansion.
                Request.QueryString = Request.QueryString.Add("$expand", "PoliDivEntity1,PoliDiv");
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        [HttpPatch("/odata/quasator/PoliDivEntities(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchPoliDivEntity(long key, [FromBody]Delta<Quasator.Server.Models.quasator.PoliDivEntity> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = context.PoliDivEntities.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Only the properties sent in the body are copied onto the loaded entity.
                patch.Patch(item);

                OnPoliDivEntityUpdated(item);
                // Update flags every column as modified, so the patched and unchanged values are
                // all written.
                this.context.PoliDivEntities.Update(item);
                this.context.SaveChanges();

                var itemToReturn = this.context.PoliDivEntities.Where(i => i.Id == key);
                
                Request.QueryString = Request.QueryString.Add("$expand", "PoliDivEntity1,PoliDiv");
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnPoliDivEntityCreated(Quasator.Server.Models.quasator.PoliDivEntity item);

        [HttpPost]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody] Quasator.Server.Models.quasator.PoliDivEntity item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                OnPoliDivEntityCreated(item);
                this.context.PoliDivEntities.Add(item);
                this.context.SaveChanges();

                // Finds the new row by the key that SaveChanges wrote back into item.Id.
                var itemToReturn = this.context.PoliDivEntities.Where(i => i.Id == item.Id);

                // Same forced expansion as PUT and PATCH, so a newly created entity is returned
                // with its related entities.
                Request.QueryString = Request.QueryString.Add("$expand", "PoliDivEntity1,PoliDiv");

                return new ObjectResult(SingleResult.Create(itemToReturn)) { StatusCode = StatusCodes.Status201Created };
            }
            catch(System.Exception exception)
            {
                // A validation error, a hook exception or a database failure all end as a 400 that
                // carries the message.
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }
    }
}
