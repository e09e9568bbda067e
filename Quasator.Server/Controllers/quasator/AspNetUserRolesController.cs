/*
 * OData endpoints over the AspNetUserRoles join table through quasatorContext. Each row links one
 * user to one role and is found by its UserId and RoleId pair. Reads hand queryables to
 * EnableQuery; writes validate, save at once, and answer 400 with the exception's message on
 * failure. PUT, PATCH and POST append $expand=AspNetRole,AspNetUser to the request's query string
 * before EnableQuery shapes the single row they return.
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
    [Route("odata/quasator/AspNetUserRoles")]
    public partial class AspNetUserRolesController : ODataController
    {
        private Quasator.Server.Data.quasatorContext context;

        public AspNetUserRolesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }
        [HttpGet, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<AspNetUserRole> GetAspNetUserRoles()
        {
            // Not executed here; EnableQuery adds the client's options, so for example
            // ?$filter=UserId eq 'x' narrows the rows in the database.
            return this.context.AspNetUserRoles.AsQueryable<AspNetUserRole>();
        }
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/AspNetUserRoles(UserId={UserId},RoleId={RoleId})")]
        public SingleResult<AspNetUserRole> GetAspNetUserRole(string UserId, string RoleId)
        {
            // Both parts of the composite key must match; SingleResult lets EnableQuery answer 404
            // when none does.
            var items = this.context.AspNetUserRoles.Where(i => i.UserId == UserId && i.RoleId == RoleId);
            return SingleResult.Create(items);
        }
        [HttpDelete("/odata/quasator/AspNetUserRoles(UserId={UserId},RoleId={RoleId})")]
        public IActionResult DeleteAspNetUserRole(string UserId, string RoleId)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetUserRoles.Where(i => i.UserId == UserId && i.RoleId == RoleId).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                this.context.AspNetUserRoles.Remove(item);
                // Removing the row only unlinks the user from the role; neither the user nor the
                // role is deleted.
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPut("/odata/quasator/AspNetUserRoles(UserId={UserId},RoleId={RoleId})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutAspNetUserRole(string UserId, string RoleId, [FromBody]AspNetUserRole item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // Both key parts in the body must equal the URL's, so a PUT cannot re-point a link
                // to another user or role.
                if (item == null || (item.UserId != UserId || item.RoleId != RoleId))
                    return BadRequest();

                // Update marks every property of the posted row modified, so the whole row is
                // written.
                this.context.AspNetUserRoles.Update(item);
                this.context.SaveChanges();

                var result = this.context.AspNetUserRoles.Where(i => i.UserId == UserId && i.RoleId == RoleId);

                // Added after the save and just before returning, so the expansion shapes only the
                // response, not the update.
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetRole,AspNetUser");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                return BadRequest(ModelState);
            }
        }
        [HttpPatch("/odata/quasator/AspNetUserRoles(UserId={UserId},RoleId={RoleId})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchAspNetUserRole(string UserId, string RoleId, [FromBody]Delta<AspNetUserRole> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = this.context.AspNetUserRoles.Where(i => i.UserId == UserId && i.RoleId == RoleId).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Copies only the properties named in the patch body onto the tracked row.
                patch.Patch(item);

                this.context.AspNetUserRoles.Update(item);
                this.context.SaveChanges();

                var result = this.context.AspNetUserRoles.Where(i => i.UserId == UserId && i.RoleId == RoleId);
                // Same expansion as PUT, so the patched link is returned with its role and user.
                Request.QueryString = Request.QueryString.Add("$expand", "AspNetRole,AspNetUser");

                return new ObjectResult(SingleResult.Create(result));
            }
            catch(System.Exception ex)
            {
                ModelState.AddModelError("", ex.Message);

                return BadRequest(ModelState);
            }
        }
        [HttpPost, EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody]AspNetUserRole item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                // The link's key comes wholly from the posted UserId and RoleId. Any error from
                // saving, such as a duplicate pair the database rejects, returns 400 with its
                // message.
                this.context.AspNetUserRoles.Add(item);
                this.context.SaveChanges();

                // Queried again by the posted pair, so the response shows the row as stored.
                var result = this.context.AspNetUserRoles.Where(i => i.UserId == item.UserId && i.RoleId == item.RoleId);

                Request.QueryString = Request.QueryString.Add("$expand", "AspNetRole,AspNetUser");

                // 201 with the new link, expanded as requested by the line above.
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
