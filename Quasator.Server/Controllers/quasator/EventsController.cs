/*
 * Provides OData access to the Events set of quasatorContext. The collection and single-item GETs
 * return unexecuted queries, and EnableQuery limits and applies the request's options to them.
 * Writes follow the same order throughout: validate, modify the set, SaveChanges, query the row
 * again by Id, and append an $expand of AspNetUser, PoliDivEntity1, PoliDiv, Status and
 * TypeOfEvent before returning it. Exceptions from any write come back as 400 responses carrying
 * the exception message.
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
    [Route("odata/quasator/Events")]
    public partial class EventsController : ODataController
    {
        /// <summary>
        /// Database context received through the constructor; all reads and writes use it.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public EventsController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<Event> GetEvents()
        {
            // Deferred query; EnableQuery composes the client's filter, sort, paging and expansion
            // onto it before it runs.
            return this.context.Events.AsQueryable<Event>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/Events(Id={Id})")]
        public SingleResult<Event> GetEvent(long key)
        {
            var items = this.context.Events.Where(i => i.Id == key);
            // The query is not executed here; EnableQuery runs it with any $select or $expand
            // applied.
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/Events(Id={Id})")]
        public IActionResult DeleteEvent(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.Events.Where(i => i.Id == key).FirstOrDefault();

                // A key with no matching event gives 400 rather than 404.
                if (item == null)
                    return BadRequest();

                this.context.Events.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // The exception message is recorded under an empty key so it appears as a
                // request-level error in the 400 body.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/Events(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutEvent(long key, [FromBody]Event item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // Rejects a missing body, and a body whose Id disagrees with the URL key, such as
                // Id 3 sent to Events(Id=4).
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Every column is written from the body, so omitted properties overwrite stored
                // values with defaults.
                this.context.Events.Update(item);
                this.context.SaveChanges();

                var result = this.context.Events.Where(i => i.Id == key);

                // The response is expanded with five related entities because EnableQuery parses
                // this altered query string after the action finishes.
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,PoliDivEntity1,PoliDiv,Status,TypeOfEvent");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/Events(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchEvent(long key, [FromBody]Delta<Event> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.Events.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Patch sets only the fields named in the request onto the row loaded above.
                patch.Patch(item);

                this.context.Events.Update(item);
                this.context.SaveChanges();

                var result = this.context.Events.Where(i => i.Id == key);
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,PoliDivEntity1,PoliDiv,Status,TypeOfEvent");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]Event item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.Events.Add(item);
                this.context.SaveChanges();

                // SaveChanges has run by now, so item.Id holds the key assigned during the save.
                var key = item.Id;

                var result = this.context.Events.Where(i => i.Id == key);

                Request.QueryString = Request.QueryString.Add("$expand", "AspNetUser,PoliDivEntity1,PoliDiv,Status,TypeOfEvent");

                // Status 201 marks creation; the body is the saved event with its relations
                // expanded.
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
