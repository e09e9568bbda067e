/*
 * Offers the TypeOfEvents table through OData with long keys, so clients can list, fetch, delete,
 * replace, patch and add event types. Every action uses the injected context, and writes are saved
 * within the same request. Writes follow a fixed sequence: validate the ModelState, check the key
 * or body, modify, save, then read the row back by key. Every write action catches any exception
 * and answers 400, with the exception message in the ModelState. EnableQuery applies the client's
 * OData options to the returned queries, capped at an expansion and any/all depth of 10 and 1000
 * nodes.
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
    [Route("odata/quasator/TypeOfEvents")]
    public partial class TypeOfEventsController : ODataController
    {
        /// <summary>
        /// The context is set once in the constructor and used by all actions.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public TypeOfEventsController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<TypeOfEvent> GetTypeOfEvents()
        {
            // Returning the query unexecuted lets the OData options be translated into it instead
            // of being applied to loaded rows.
            return this.context.TypeOfEvents.AsQueryable<TypeOfEvent>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/TypeOfEvents(Id={Id})")]
        public SingleResult<TypeOfEvent> GetTypeOfEvent(long key)
        {
            // SingleResult wraps the zero-or-one match, so the response is shaped as one entity.
            var items = this.context.TypeOfEvents.Where(i => i.Id == key);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/TypeOfEvents(Id={Id})")]
        public IActionResult DeleteTypeOfEvent(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.TypeOfEvents.Where(i => i.Id == key).FirstOrDefault();

                // When no event type has the key, the answer is a 400 with no body. For example,
                // DELETE TypeOfEvents(Id=7) with no row 7 gets exactly that.
                if (item == null)
                    return BadRequest();

                this.context.TypeOfEvents.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // Save and lookup errors both come back as a 400, with the exception message in
                // the ModelState.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/TypeOfEvents(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutTypeOfEvent(long key, [FromBody]TypeOfEvent item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The URL key and the body's Id must agree. A PUT to TypeOfEvents(Id=2) with a
                // body Id of 3 gets a 400, and nothing is written.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Update writes every property of the body over the stored row.
                this.context.TypeOfEvents.Update(item);
                this.context.SaveChanges();

                // The row is fetched again by key so that the reply shows what was saved.
                var result = this.context.TypeOfEvents.Where(i => i.Id == key);

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/TypeOfEvents(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchTypeOfEvent(long key, [FromBody]Delta<TypeOfEvent> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.TypeOfEvents.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Patch copies onto the loaded event type only the properties that the request
                // body set.
                patch.Patch(item);

                // The whole patched entity is written back.
                this.context.TypeOfEvents.Update(item);
                this.context.SaveChanges();

                var result = this.context.TypeOfEvents.Where(i => i.Id == key);
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]TypeOfEvent item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.TypeOfEvents.Add(item);
                this.context.SaveChanges();

                // Id is read only after SaveChanges, so a key assigned during the save is the one
                // used to re-read the row.
                var key = item.Id;

                var result = this.context.TypeOfEvents.Where(i => i.Id == key);

                // The new row is returned with status 201 Created.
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
