/*
 * OData endpoints that read and write the AspNetRoles table directly through quasatorContext,
 * without going through RoleManager. Reads return queryables, so EnableQuery applies the client's
 * $filter, $expand and paging in the database, within a depth of 10 and 1000 nodes. Writes check
 * model state and save at once. On any exception they put its message into ModelState and answer
 * 400; on success they query the saved row again by Id and return it as a SingleResult.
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
    [Route("odata/quasator/AspNetRoles")]
    public partial class AspNetRolesController : ODataController
    {
        private Quasator.Server.Data.quasatorContext context;

        public AspNetRolesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<AspNetRole> GetAspNetRoles()
        {
            // Returned unexecuted, so EnableQuery composes the OData options onto this query
            // before it runs.
            return this.context.AspNetRoles.AsQueryable<AspNetRole>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/AspNetRoles(Id={Id})")]
        public SingleResult<AspNetRole> GetAspNetRole(string key)
        {
            var items = this.context.AspNetRoles.Where(i => i.Id == key);
            // SingleResult lets EnableQuery answer 404 when no row matches and apply $select or
            // $expand to the one that does.
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/AspNetRoles(Id={Id})")]
        public IActionResult DeleteAspNetRole(string key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetRoles.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                this.context.AspNetRoles.Remove(item);
                this.context.SaveChanges();

                // 204 with no body on success.
                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/AspNetRoles(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutAspNetRole(string key, [FromBody]AspNetRole item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The body's Id must equal the key in the URL, so a PUT cannot move a row to
                // another key.
                if (item == null || (item.Id != key))
                    return BadRequest();

                // Update attaches the posted entity with every property marked modified, so fields
                // left out of the body are written as their defaults.
                this.context.AspNetRoles.Update(item);
                this.context.SaveChanges();

                var result = this.context.AspNetRoles.Where(i => i.Id == key);

                // Wrapped as a SingleResult so EnableQuery can apply $select or $expand to the
                // saved row.
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/AspNetRoles(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchAspNetRole(string key, [FromBody]Delta<AspNetRole> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetRoles.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Copies only the properties present in the patch body onto the row loaded above.
                patch.Patch(item);

                // The row is already tracked from the query; Update marks all its properties
                // modified before the save.
                this.context.AspNetRoles.Update(item);
                this.context.SaveChanges();

                var result = this.context.AspNetRoles.Where(i => i.Id == key);
                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]AspNetRole item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                this.context.AspNetRoles.Add(item);
                this.context.SaveChanges();

                // Read after SaveChanges, so the query uses whatever key the saved entity carries.
                var key = item.Id;

                var result = this.context.AspNetRoles.Where(i => i.Id == key);

                // 201 with the new row as the body.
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
