/*
 * Admin-side management of users and roles through Identity's UserManager and RoleManager, under
 * the same account route as AccountController. Reads project users through Users, so only the id,
 * names, e-mail and role pairs leave the server. Writes chain several Identity calls and stop at
 * the first failed IdentityResult, which AccountController.Answer turns into 400 text. Role
 * membership arrives as the names in the posted user's Roles list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Quasator.Server.Models;

namespace Quasator.Server.Controllers
{
    /// <summary>
    /// Users and roles for the client's SecurityService, for signed-in users. Users go out with
    /// their roles and without password hashes or security stamps; Identity's refusals come back
    /// as 400 with their descriptions.
    /// </summary>
    [Authorize]
    [Route("account")]
    public partial class ApplicationUsersController : Controller
    {
        private readonly UserManager<ApplicationUser> userManager;
        private readonly RoleManager<ApplicationRole> roleManager;

        public ApplicationUsersController(UserManager<ApplicationUser> userManager, RoleManager<ApplicationRole> roleManager)
        {
            this.userManager = userManager;
            this.roleManager = roleManager;
        }

        /// <summary>
        /// A projection on the query, so the database returns only these columns plus each user's
        /// roles as id/name pairs.
        /// </summary>
        private IQueryable<object> Users(IQueryable<ApplicationUser> users)
        {
            return users.Select(user => new
            {
                user.Id,
                user.UserName,
                user.Email,
                Roles = user.Roles.Select(role => new { role.Id, role.Name })
            });
        }

        [HttpGet("users")]
        public async Task<IActionResult> GetUsers()
        {
            return Ok(await Users(userManager.Users).ToListAsync());
        }

        [HttpGet("users/{id}")]
        public async Task<IActionResult> GetUser(string id)
        {
            // Filtering comes before the projection, so the lookup runs in the database; no match
            // gives 404.
            var user = await Users(userManager.Users.Where(user => user.Id == id)).FirstOrDefaultAsync();
            return user == null ? NotFound() : Ok(user);
        }

        /// <summary>
        /// Users that the admin creates are confirmed; the e-mail is the user name unless one is given.
        /// </summary>
        [HttpPost("users")]
        public async Task<IActionResult> CreateUser([FromBody] ApplicationUser data)
        {
            var user = new ApplicationUser { UserName = data.UserName ?? data.Email, Email = data.Email, EmailConfirmed = true };
            // A missing password becomes an empty string and is checked by Identity's password
            // validators.
            var result = await userManager.CreateAsync(user, data.Password ?? "");

            if (result.Succeeded)
                result = await userManager.AddToRolesAsync(user, RoleNames(data));

            return AccountController.Answer(result);
        }

        /// <summary>
        /// Changes the user name, e-mail and roles, and the password when one is given.
        /// </summary>
        [HttpPatch("users/{id}")]
        public async Task<IActionResult> UpdateUser(string id, [FromBody] ApplicationUser data)
        {
            var user = await userManager.FindByIdAsync(id);

            if (user == null)
                return NotFound();

            user.UserName = data.UserName ?? user.UserName;
            // Email is taken as given, so leaving it out clears the address, while a missing
            // UserName keeps the old one.
            user.Email = data.Email;
            var result = await userManager.UpdateAsync(user);

            if (result.Succeeded && !string.IsNullOrEmpty(data.Password))
                result = await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), data.Password);

            if (result.Succeeded)
            {
                var current = await userManager.GetRolesAsync(user);
                var wanted = RoleNames(data);
                // Only the difference is applied. For example, current [a,b] and wanted [b,c]
                // removes a, then adds c, and leaves b untouched.
                result = await userManager.RemoveFromRolesAsync(user, current.Except(wanted));

                if (result.Succeeded)
                    result = await userManager.AddToRolesAsync(user, wanted.Except(current));
            }

            return AccountController.Answer(result);
        }

        [HttpDelete("users/{id}")]
        public async Task<IActionResult> DeleteUser(string id)
        {
            var user = await userManager.FindByIdAsync(id);
            // An unknown id gives 404; otherwise Identity's result decides between 200 and 400.
            return user == null ? NotFound() : AccountController.Answer(await userManager.DeleteAsync(user));
        }

        [HttpGet("roles")]
        public async Task<IActionResult> GetRoles()
        {
            return Ok(await roleManager.Roles.Select(role => new { role.Id, role.Name }).ToListAsync());
        }

        [HttpPost("roles")]
        public async Task<IActionResult> CreateRole([FromBody] ApplicationRole data)
        {
            // Only Name is copied from the posted role; everything else on the new role comes from
            // its own defaults.
            return AccountController.Answer(await roleManager.CreateAsync(new ApplicationRole { Name = data.Name }));
        }

        [HttpDelete("roles/{id}")]
        public async Task<IActionResult> DeleteRole(string id)
        {
            var role = await roleManager.FindByIdAsync(id);
            return role == null ? NotFound() : AccountController.Answer(await roleManager.DeleteAsync(role));
        }

        private static List<string> RoleNames(ApplicationUser data)
        {
            // A null list means no roles, so an update without Roles removes all of the user's
            // roles.
            return (data.Roles ?? new List<ApplicationRole>()).Select(role => role.Name).ToList();
        }
    }
}
