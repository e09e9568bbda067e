/*
 * Maps the EventFiles set of quasatorContext to an OData endpoint. GET actions hand deferred
 * queries to EnableQuery, which applies the caller's query options under the same depth and node
 * limits as the other controllers. POST, PUT and PATCH save through the context, then return the
 * row freshly queried by Id with its Event and File navigations expanded. DELETE removes the row
 * and answers 204. Every write checks model state first and converts thrown exceptions into 400
 * responses.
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
    [Route("odata/quasator/EventFiles")]
    public partial class EventFilesController : ODataController
    {
        /// <summary>
        /// Context supplied by dependency injection and shared by all actions of this controller
        /// instance.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public EventFilesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<EventFile> GetEventFiles()
        {
            // The query is returned unexecuted so OData options run in the database query.
            return this.context.EventFiles.AsQueryable<EventFile>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/EventFiles(Id={Id})")]
        public SingleResult<EventFile> GetEventFile(long key)
        {
            var items = this.context.EventFiles.Where(i => i.Id == key);
            // SingleResult marks the result as at most one entity, so query options apply to that
            // entity rather than to a collection.
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/EventFiles(Id={Id})")]
        public IActionResult DeleteEventFile(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.EventFiles.Where(i => i.Id == key).FirstOrDefault();

                // A missing row is reported as 400 Bad Request.
                if (item == null)
                    return BadRequest();

                this.context.EventFiles.Remove(item);
                // Nothing is deleted until SaveChanges; an exception here ends in the catch block
                // below.
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/EventFiles(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutEventFile(long key, [FromBody]EventFile item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // A null body or an Id differing from the URL key is rejected before anything is
                // tracked.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Update attaches the whole incoming entity, so this is a full replacement of the
                // stored row.
                this.context.EventFiles.Update(item);
                this.context.SaveChanges();

                var result = this.context.EventFiles.Where(i => i.Id == key);

                // Adding $expand here is what makes the response include Event and File, since
                // EnableQuery reads the query string after the action returns.
                Request.QueryString = Request.QueryString.Add("$expand", "Event,File");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/EventFiles(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchEventFile(long key, [FromBody]Delta<EventFile> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.EventFiles.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Only properties present in the request body are changed on the tracked entity.
                patch.Patch(item);

                this.context.EventFiles.Update(item);
                this.context.SaveChanges();

                var result = this.context.EventFiles.Where(i => i.Id == key);
                Request.QueryString = Request.QueryString.Add("$expand", "Event,File");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]EventFile item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.EventFiles.Add(item);
                this.context.SaveChanges();

                // The key is taken after SaveChanges, so an Id assigned during the save is the one
                // used to query back the new row.
                var key = item.Id;

                var result = this.context.EventFiles.Where(i => i.Id == key);

                Request.QueryString = Request.QueryString.Add("$expand", "Event,File");

                // The created row is returned with status 201 instead of the default 200.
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
