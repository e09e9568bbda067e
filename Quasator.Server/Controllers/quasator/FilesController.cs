/*
 * Exposes the Files set of quasatorContext as an OData endpoint for listing, single lookup,
 * create, full replace, partial update and delete. Every action works through the one context
 * handed to the constructor. Each write calls SaveChanges at once, then queries the row again so
 * the EnableQuery filter can apply the client's OData options to the response. Partial hook
 * methods run before a read query is returned or before a change is staged; with no implementation
 * those calls do nothing. Write actions turn any thrown exception into a 400 response that carries
 * the exception message.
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
    [Route("odata/quasator/Files")]
    public partial class FilesController : ODataController
    {
        /// <summary>
        /// Supplied through the constructor and used by every action, so all changes made in one
        /// request share its change tracker.
        /// </summary>
        private Quasator.Server.Data.quasatorContext context;

        public FilesController(Quasator.Server.Data.quasatorContext context)
        {
            this.context = context;
        }

        [HttpGet]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IEnumerable<Quasator.Server.Models.quasator.File> GetFiles()
        {
            // Kept as an unexecuted query and returned as IEnumerable so that EnableQuery can fold
            // $filter, $orderby, $expand and paging into the database query, within the depth-10
            // and 1000-node limits above.
            var items = this.context.Files.AsQueryable<Quasator.Server.Models.quasator.File>();
            // Passed by ref so a hook implementation can replace the query, for example by adding
            // a Where, before it runs.
            this.OnFilesRead(ref items);

            return items;
        }

        partial void OnFilesRead(ref IQueryable<Quasator.Server.Models.quasator.File> items);

        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        [HttpGet("/odata/quasator/Files(Id={Id})")]
        public SingleResult<Quasator.Server.Models.quasator.File> GetFile(long key)
        {
            // SingleResult wraps the filtered query; when no row matches, the OData layer answers
            // 404 instead of an empty body.
            var items = this.context.Files.Where(i => i.Id == key);
            OnFileGet(ref items);
            return SingleResult.Create(items);
        }
        partial void OnFileGet(ref IQueryable<Quasator.Server.Models.quasator.File> items);

        partial void OnFileDeleted(Quasator.Server.Models.quasator.File item);

        [HttpDelete("/odata/quasator/Files(Id={Id})")]
        public IActionResult DeleteFile(long key)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // Remove needs a tracked instance, so the row is loaded first; an unknown key
                // returns 400 here, not 404.
                var item = context.Files
                    .Where(i => i.Id == key)
                    .FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Runs while the entity is still tracked and before removal; an exception thrown
                // by the hook reaches the catch below and becomes a 400.
                OnFileDeleted(item);
                this.context.Files.Remove(item);
                this.context.SaveChanges();

                return new NoContentResult();
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnFileUpdated(Quasator.Server.Models.quasator.File item);

        [HttpPut("/odata/quasator/Files(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PutFile(long key, [FromBody]Quasator.Server.Models.quasator.File item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                // The body's Id must equal the URL key. Update then marks every property modified,
                // so any field left out of the body is stored as its default value.
                if (item == null || (item.Id != key))
                    return BadRequest();

                OnFileUpdated(item);
                this.context.Files.Update(item);
                this.context.SaveChanges();

                // Queried again rather than returning item, so EnableQuery can apply any $select
                // or $expand in the request to the saved row.
                var itemToReturn = this.context.Files.Where(i => i.Id == key);
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        [HttpPatch("/odata/quasator/Files(Id={Id})")]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult PatchFile(long key, [FromBody]Delta<Quasator.Server.Models.quasator.File> patch)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                var item = context.Files.Where(i => i.Id == key).FirstOrDefault();

                if (item == null)
                    return BadRequest();

                // Copies onto the tracked entity only the properties present in the request body;
                // absent properties keep their stored values, unlike with PUT.
                patch.Patch(item);

                OnFileUpdated(item);
                // Update marks all properties modified, so the UPDATE statement writes every
                // column, not only the patched ones.
                this.context.Files.Update(item);
                this.context.SaveChanges();

                var itemToReturn = this.context.Files.Where(i => i.Id == key);
                
                return new ObjectResult(SingleResult.Create(itemToReturn));
            }
            catch(System.Exception exception)
            {
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }

        partial void OnFileCreated(Quasator.Server.Models.quasator.File item);

        [HttpPost]
        [EnableQuery(MaxExpansionDepth=10,MaxAnyAllExpressionDepth=10,MaxNodeCount=1000)]
        public IActionResult Post([FromBody] Quasator.Server.Models.quasator.File item)
        {
            try
            {
                if (!ModelState.IsValid)
                    return BadRequest(ModelState);

                if (item == null)
                    return BadRequest();

                OnFileCreated(item);
                this.context.Files.Add(item);
                this.context.SaveChanges();

                // Depends on item.Id holding the saved key; SaveChanges copies a store-generated
                // key back into the entity.
                var itemToReturn = this.context.Files.Where(i => i.Id == item.Id);

                // Responds 201 Created with the stored entity as the body.
                return new ObjectResult(SingleResult.Create(itemToReturn)) { StatusCode = StatusCodes.Status201Created };
            }
            catch(System.Exception exception)
            {
                // Any failure, including a database error from SaveChanges, is reported under the
                // empty model-state key.
                ModelState.AddModelError("", exception.Message);
                return BadRequest(ModelState);
            }
        }
    }
}
