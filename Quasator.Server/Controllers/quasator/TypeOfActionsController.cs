/*
 * Publishes the TypeOfActions table as an OData entity set with long keys, covering list, read by
 * key, delete, full replace, partial update and create. All actions share the injected context,
 * and every write action calls SaveChanges before it returns. The write actions share one path:
 * validate the ModelState, find or check the row, apply the change, save, and re-read the row by
 * key for the response. A thrown exception is turned into a 400 with the message in the
 * ModelState. Query options on the returned data are honoured through EnableQuery, limited to
 * depth 10 and 1000 nodes.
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
    [Route("odata/quasator/TypeOfActions")]
    public partial class TypeOfActionsController : ODataController
    {
        /// <summary>
        /// Each action reads and writes through this injected context.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public TypeOfActionsController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<TypeOfAction> GetTypeOfActions()
        {
            // The query is returned unexecuted, so paging, filtering and sorting from the URL are
            // added to it before it is sent to the database.
            return this.context.TypeOfActions.AsQueryable<TypeOfAction>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/TypeOfActions(Id={Id})")]
        public SingleResult<TypeOfAction> GetTypeOfAction(long key)
        {
            // The Id filter yields zero or one action type, and SingleResult tells EnableQuery to
            // treat that as one entity.
            var items = this.context.TypeOfActions.Where(i => i.Id == key);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/TypeOfActions(Id={Id})")]
        public IActionResult DeleteTypeOfAction(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.TypeOfActions.Where(i => i.Id == key).FirstOrDefault();

                // An unknown Id answers 400 without a body. For example, DELETE
                // TypeOfActions(Id=99) with no such row is refused, and nothing is saved.
                if (item == null)
                    return BadRequest();

                this.context.TypeOfActions.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // The catch covers lookup and save errors alike and reports the exception text as
                // a model-level error.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/TypeOfActions(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutTypeOfAction(long key, [FromBody]TypeOfAction item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // A PUT is accepted only when the body exists and its Id equals the URL key. For
                // example, Id 3 in the URL with Id 4 in the body is refused.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // The whole body overwrites the stored row, since Update treats every property as
                // changed.
                this.context.TypeOfActions.Update(item);
                this.context.SaveChanges();

                // The result is re-read by key after the save, so the response reflects the table.
                var result = this.context.TypeOfActions.Where(i => i.Id == key);

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/TypeOfActions(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchTypeOfAction(long key, [FromBody]Delta<TypeOfAction> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.TypeOfActions.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // The Delta changes only the properties the client sent, and all other values stay
                // as loaded.
                patch.Patch(item);

                // The patched entity is saved back in full.
                this.context.TypeOfActions.Update(item);
                this.context.SaveChanges();

                var result = this.context.TypeOfActions.Where(i => i.Id == key);
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]TypeOfAction item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.TypeOfActions.Add(item);
                this.context.SaveChanges();

                // The database generates Id for this type. A body posted without an Id therefore
                // holds 0 before the save, and the new identity value after it, which is the key
                // used here.
                var key = item.Id;

                var result = this.context.TypeOfActions.Where(i => i.Id == key);

                // A 201 Created is returned, with the new row as the body.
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
