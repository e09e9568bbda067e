/*
 * Exposes the PoliDivs set of quasatorContext as an OData endpoint for listing, single lookup,
 * create, replace, patch and delete, all through the injected context. Read actions hand
 * EnableQuery an unexecuted query, which it narrows with the request's options before running it.
 * Create, replace and patch save at once, query the row again and append $expand=PoliDiv1 to the
 * request, so the navigation property PoliDiv1 is included when EnableQuery shapes the response
 * after the action returns. Partial hooks run before a read query is returned or before a change
 * is staged. Exceptions raised by write actions are caught and returned as 400 responses that
 * carry the message.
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
    [Route("odata/quasator/PoliDivs")]
    public partial class PoliDivsController : ODataController
    {
        /// <summary>
        /// The one context every action reads from and saves to.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public PoliDivsController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }

        [HttpGet]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<Quasator.Server.Models.quasator.PoliDiv> GetPoliDivs()
        {
            var items = this.context.PoliDivs.AsQueryable<Quasator.Server.Models.quasator.PoliDiv>();
            // By-ref hook that can replace the query before EnableQuery applies $filter, $orderby
            // and $expand.
            this.OnPoliDivsRead(ref items);

            return items;
        }

        partial void OnPoliDivsRead(ref IQueryable<Quasator.Server.Models.quasator.PoliDiv> items);

        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/PoliDivs(Id={Id})")]
        public SingleResult<Quasator.Server.Models.quasator.PoliDiv> GetPoliDiv(long key)
        {
            // With no matching row, SingleResult under EnableQuery produces 404.
            var items = this.context.PoliDivs.Where(i => i.Id == key);
            OnPoliDivGet(ref items);
            return SingleResult.Create(items);
        }
        partial void OnPoliDivGet(ref IQueryable<Quasator.Server.Models.quasator.PoliDiv> items);

        partial void OnPoliDivDeleted(Quasator.Server.Models.quasator.PoliDiv item);

        [HttpDelete("/odata/quasator/PoliDivs(Id={Id})")]
        public IActionResult DeletePoliDiv(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The entity must be loaded and tracked before Remove; an unknown key yields 400.
                var item = context.PoliDivs
                    .Where(i => i.Id == key)
                    .FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Called before Remove, so the hook still sees the full entity; an exception
                // thrown here cancels the delete and becomes a 400.
                OnPoliDivDeleted(item);
                this.context.PoliDivs.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnPoliDivUpdated(Quasator.Server.Models.quasator.PoliDiv item);

        [HttpPut("/odata/quasator/PoliDivs(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutPoliDiv(long key, [FromBody]Quasator.Server.Models.quasator.PoliDiv item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // A null body or an Id that differs from the URL key gives 400 before anything is
                // staged.
                if (item == null || (item.Id != key))
                    return BadRequest();

                OnPoliDivUpdated(item);
                // Replaces the whole row: every property is marked modified, so omitted body
                // fields are saved as their defaults.
                this.context.PoliDivs.Update(item);
                this.context.SaveChanges();

                var itemToReturn = this.context.PoliDivs.Where(i => i.Id == key);
                
                // EnableQuery reads the request after the action, so this $expand makes the
                // response include PoliDiv1 alongside any options the client sent.
                Request.QueryString = Request.QueryString.Add("$expand", "PoliDiv1");
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        [HttpPatch("/odata/quasator/PoliDivs(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchPoliDiv(long key, [FromBody]Delta<Quasator.Server.Models.quasator.PoliDiv> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = context.PoliDivs.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Unlike PUT, fields absent from the body keep the values just loaded from the
                // database.
                patch.Patch(item);

                OnPoliDivUpdated(item);
                // The whole entity is marked modified, so every column is written, not just the
                // patched ones.
                this.context.PoliDivs.Update(item);
                this.context.SaveChanges();

                var itemToReturn = this.context.PoliDivs.Where(i => i.Id == key);
                
                // Forces the same PoliDiv1 expansion as PUT so both update paths return the same
                // shape.
                Request.QueryString = Request.QueryString.Add("$expand", "PoliDiv1");
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnPoliDivCreated(Quasator.Server.Models.quasator.PoliDiv item);

        [HttpPost]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody] Quasator.Server.Models.quasator.PoliDiv item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                OnPoliDivCreated(item);
                this.context.PoliDivs.Add(item);
                this.context.SaveChanges();

                // Uses the key that SaveChanges copied into item.Id to find the inserted row.
                var itemToReturn = this.context.PoliDivs.Where(i => i.Id == item.Id);

                Request.QueryString = Request.QueryString.Add("$expand", "PoliDiv1");

                // 201 Created, with the new entity and its expanded PoliDiv1 as the body.
                return new ObjectResult(SingleResult.Create(itemToReturn)) { StatusCode = StatusCodes.Status201Created };
            }
            catch(System.Exception exception)
            {
                // Reported under the empty model-state key, so the client receives the message but
                // not the field that caused it.
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }
    }
}
