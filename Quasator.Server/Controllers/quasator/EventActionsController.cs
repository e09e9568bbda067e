/*
 * Serves the EventActions set of quasatorContext as an OData resource with read, create, replace,
 * partial update and delete actions. The read actions return deferred queries. The EnableQuery
 * filter shapes these queries from the request's OData options, within fixed limits on expansion
 * depth, any/all nesting and node count. Write actions validate the input, change the set, call
 * SaveChanges, then query the saved row again by Id. They also force an $expand of its related
 * entities, so the response carries them. Any exception during a write becomes a 400 response with
 * the exception message as a model error.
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
    [Route("odata/quasator/EventActions")]
    public partial class EventActionsController : ODataController
    {
        /// <summary>
        /// Injected database context that every action reads from and saves through.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public EventActionsController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<EventAction> GetEventActions()
        {
            // AsQueryable keeps the query deferred, so $filter, $orderby, $top and $expand are
            // translated into the database query rather than applied to loaded rows.
            return this.context.EventActions.AsQueryable<EventAction>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/EventActions(Id={Id})")]
        public SingleResult<EventAction> GetEventAction(long key)
        {
            // Wrapping the filtered query in SingleResult lets EnableQuery apply $select and
            // $expand to the one matching row.
            var items = this.context.EventActions.Where(i => i.Id == key);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/EventActions(Id={Id})")]
        public IActionResult DeleteEventAction(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.EventActions.Where(i => i.Id == key).FirstOrDefault();

                // A key with no row yields 400, not 404.
                if (item == null)
                    return BadRequest();

                this.context.EventActions.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // The empty key attaches the message to the request as a whole rather than to one
                // property.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/EventActions(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutEventAction(long key, [FromBody]EventAction item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The body must carry the same Id as the URL: a PUT addressed to Id 5 whose body
                // has Id 7 is rejected with 400.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Update marks every property as modified, so properties left out of the body are
                // written with their default values.
                this.context.EventActions.Update(item);
                this.context.SaveChanges();

                var result = this.context.EventActions.Where(i => i.Id == key);

                // The appended $expand makes EnableQuery include these six navigation properties
                // in the response, since EnableQuery reads the query options after the action
                // returns.
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,Event,File,Status,Status1,TypeOfAction");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/EventActions(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchEventAction(long key, [FromBody]Delta<EventAction> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.EventActions.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Delta copies only the properties the client sent onto the loaded entity and
                // leaves the rest as they were read.
                patch.Patch(item);

                this.context.EventActions.Update(item);
                this.context.SaveChanges();

                var result = this.context.EventActions.Where(i => i.Id == key);
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,Event,File,Status,Status1,TypeOfAction");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]EventAction item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.EventActions.Add(item);
                this.context.SaveChanges();

                // Id is read after SaveChanges, so a value assigned during the save is the one
                // queried.
                var key = item.Id;

                var result = this.context.EventActions.Where(i => i.Id == key);

                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,Event,File,Status,Status1,TypeOfAction");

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
