/*
 * Exposes the Statuses table over OData keyed by a long Id: it lists, reads one, deletes,
 * replaces, patches and creates statuses through the injected context. Each write validates the
 * ModelState first, then checks the key or body, changes the row, calls SaveChanges, and returns
 * the row read back from the table. Any exception in a write is caught and returned as a 400
 * carrying its message. EnableQuery lets clients shape the read results and the write responses,
 * within a depth of 10 for expansions and any/all, and 1000 query nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData.Deltas;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Quasator.Server.Data;
using Quasator.Server.Models.quasator;

namespace Quasator.Server.Controllers.quasator
{
    [Route("odata/quasator/Statuses")]
    public partial class StatusesController : ODataController
    {
        /// <summary>
        /// The injected context is shared by every action of one controller instance.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public StatusesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<Status> GetStatuses()
        {
            // Kept as a query so the OData options run in the database query, not over rows
            // already loaded.
            return this.context.Statuses.AsQueryable<Status>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/Statuses(Id={Id})")]
        public SingleResult<Status> GetStatus(long key)
        {
            // At most one status has a given Id, so SingleResult presents the match as a single
            // entity.
            var items = this.context.Statuses.Where(i => i.Id == key);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/Statuses(Id={Id})")]
        public IActionResult DeleteStatus(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.Statuses.Where(i => i.Id == key).FirstOrDefault();

                // A missing status answers 400 with an empty body. For example, DELETE
                // Statuses(Id=42) with no row 42 gets that response and deletes nothing.
                if (item == null)
                    return BadRequest();

                this.context.Statuses.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // The exception message is stored under the empty key, and that ModelState becomes
                // the body of the 400.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/Statuses(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutStatus(long key, [FromBody]Status item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // This refuses a missing body, or a body whose Id differs from the URL key. For
                // example, PUT Statuses(Id=5) carrying Id 6 gets a 400.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // The body replaces the stored row as a whole, because Update marks all of its
                // properties as changed.
                this.context.Statuses.Update(item);
                this.context.SaveChanges();

                // The saved status is fetched again by key, so the caller sees the stored values.
                var result = this.context.Statuses.Where(i => i.Id == key);

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/Statuses(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchStatus(long key, [FromBody]Delta<Status> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.Statuses.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Only fields named in the PATCH body are changed on the loaded status.
                patch.Patch(item);

                // After the patch, the full row is saved, with the stored values plus the patched
                // fields.
                this.context.Statuses.Update(item);
                this.context.SaveChanges();

                var result = this.context.Statuses.Where(i => i.Id == key);
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]Status item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.Statuses.Add(item);
                this.context.SaveChanges();

                // Reading Id only after the save means a key assigned while saving is the one used
                // in the read-back.
                var key = item.Id;

                var result = this.context.Statuses.Where(i => i.Id == key);

                // The response status is set to 201 so that it signals the creation.
                return new ObjectResult(SingleResult.Create(result)) { StatusCode = StatusCodes.Status201Created };
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
    }
}
