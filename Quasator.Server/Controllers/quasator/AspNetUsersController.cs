/*
 * Serves the AspNetUsers table as an OData entity set keyed by a string Id, with list, single
 * read, delete, replace, patch and create. Every action works straight through the injected
 * context, and each write saves at once. The write actions all run in the same order: check
 * ModelState, check the key or body, change the row, save, then read the row back. Any exception
 * thrown on the way becomes a 400 whose body is the ModelState, with the exception message under
 * the empty key. The actions marked EnableQuery apply the client's OData query options to the
 * query they return, with expansion depth and any/all depth capped at 10 and query nodes at 1000.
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
    [Route("odata/quasator/AspNetUsers")]
    public partial class AspNetUsersController : ODataController
    {
        /// <summary>
        /// The context comes from dependency injection, and every action reads and writes through
        /// it.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public AspNetUsersController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<AspNetUser> GetAspNetUsers()
        {
            // This returns the query itself rather than a loaded list, so EnableQuery can compose
            // $filter, $orderby, $top and similar options onto it before it runs.
            return this.context.AspNetUsers.AsQueryable<AspNetUser>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/AspNetUsers(Id={Id})")]
        public SingleResult<AspNetUser> GetAspNetUser(string key)
        {
            // The key filter matches at most one row, and SingleResult lets EnableQuery write that
            // row as one entity rather than as a collection.
            var items = this.context.AspNetUsers.Where(i => i.Id == key);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/AspNetUsers(Id={Id})")]
        public IActionResult DeleteAspNetUser(string key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetUsers.Where(i => i.Id == key).FirstOrDefault();

                // A key that matches no user gets a bare 400 with no body rather than a 404. For
                // example, deleting AspNetUsers(Id='x') when no user has Id 'x' returns that 400.
                if (item == null)
                    return BadRequest();

                this.context.AspNetUsers.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                // Failures from the lookup or from SaveChanges end up here, and the message is
                // recorded as a model-level error rather than one tied to a property.
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/AspNetUsers(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutAspNetUser(string key, [FromBody]AspNetUser item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The body's Id must equal the key in the URL. A PUT to AspNetUsers(Id='a') whose
                // body says Id 'b' is refused before anything is written.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Update marks every property of the body as modified, so columns the client left
                // out are written as the body's defaults.
                this.context.AspNetUsers.Update(item);
                this.context.SaveChanges();

                // The row is read back after saving, so the response shows what was stored and can
                // still be shaped by the query options.
                var result = this.context.AspNetUsers.Where(i => i.Id == key);

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/AspNetUsers(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchAspNetUser(string key, [FromBody]Delta<AspNetUser> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetUsers.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Delta copies only the properties that appeared in the request body onto the
                // loaded user, and the others keep their stored values.
                patch.Patch(item);

                this.context.AspNetUsers.Update(item);
                this.context.SaveChanges();

                var result = this.context.AspNetUsers.Where(i => i.Id == key);
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]AspNetUser item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.AspNetUsers.Add(item);
                this.context.SaveChanges();

                // The key is read after SaveChanges, so any value filled in during the save is the
                // one used to fetch the new row.
                var key = item.Id;

                var result = this.context.AspNetUsers.Where(i => i.Id == key);

                // A 201 Created is returned, with the stored row as the body.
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
