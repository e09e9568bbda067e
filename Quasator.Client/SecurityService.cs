/*
 * Client-side security. SecurityService calls the server's account endpoints over the shared
 * HttpClient and keeps the signed-in user, while ApplicationAuthenticationStateProvider hands its
 * principal to Blazor authorization. Each request for authentication state makes InitializeAsync
 * fetch account/currentuser again and rebuild User and Principal, so both reflect the most recent
 * such call. Write calls pass their response through Check, which turns any non-success status
 * into an Exception that carries the response body.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Quasator.Server.Models;

namespace Quasator.Client
{
    /// <summary>
    /// The signed-in user, and the server's accounts, users and roles through its account
    /// endpoints. A refused call throws with the server's message.
    /// </summary>
    public class SecurityService
    {
        private readonly HttpClient httpClient;
        private readonly NavigationManager navigationManager;

        public SecurityService(NavigationManager navigationManager, HttpClient httpClient)
        {
            this.httpClient = httpClient;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Id and Name of the signed-in user; null when nobody is signed in.
        /// </summary>
        public ApplicationUser User { get; private set; }

        /// <summary>
        /// Starts as an identity with no authentication type, so IsAuthenticated is false until
        /// InitializeAsync succeeds.
        /// </summary>
        public ClaimsPrincipal Principal { get; private set; } = new ClaimsPrincipal(new ClaimsIdentity());

        public bool IsAuthenticated()
        {
            // The null-conditional comparison makes a missing identity count as signed out.
            return Principal.Identity?.IsAuthenticated == true;
        }

        /// <summary>
        /// Reads who the server's sign-in cookie belongs to.
        /// </summary>
        public async Task<ClaimsPrincipal> InitializeAsync()
        {
            // If the request or the JSON fails, this throws, and User and Principal keep their
            // previous values.
            var current = await httpClient.GetFromJsonAsync<CurrentUser>("account/currentuser");

            User = current.IsAuthenticated ? new ApplicationUser { Id = current.Id, UserName = current.Name, Name = current.Name } : null;
            // Roles become Role claims, followed by the id and name claims. The non-empty
            // authentication type is what makes the identity count as authenticated. For example,
            // roles ["admin"] give three claims.
            Principal = new ClaimsPrincipal(current.IsAuthenticated
                ? new ClaimsIdentity(current.Roles.Select(role => new Claim(ClaimTypes.Role, role))
                    .Append(new Claim(ClaimTypes.NameIdentifier, current.Id))
                    .Append(new Claim(ClaimTypes.Name, current.Name)), "Identity.Application")
                : new ClaimsIdentity());

            return Principal;
        }

        /// <summary>
        /// Shape of the account/currentuser JSON; GetFromJsonAsync's web defaults match the
        /// server's camel-case names to these properties.
        /// </summary>
        private record CurrentUser(bool IsAuthenticated, string Id, string Name, string[] Roles);

        public void Logout()
        {
            // The second argument forces a full page load, so the server endpoint handles the
            // sign-out rather than the client router.
            navigationManager.NavigateTo("account/logout", true);
        }

        public async Task<IEnumerable<ApplicationUser>> GetUsers()
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<ApplicationUser>>("account/users");
        }

        public async Task<ApplicationUser> GetUserById(string id)
        {
            // The id is escaped so characters such as '/' cannot change the path.
            return await httpClient.GetFromJsonAsync<ApplicationUser>($"account/users/{Uri.EscapeDataString(id)}");
        }

        public async Task CreateUser(ApplicationUser user)
        {
            await Check(await httpClient.PostAsJsonAsync("account/users", user));
        }

        public async Task UpdateUser(string id, ApplicationUser user)
        {
            await Check(await httpClient.PatchAsJsonAsync($"account/users/{Uri.EscapeDataString(id)}", user));
        }

        public async Task DeleteUser(string id)
        {
            await Check(await httpClient.DeleteAsync($"account/users/{Uri.EscapeDataString(id)}"));
        }

        public async Task<IEnumerable<ApplicationRole>> GetRoles()
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<ApplicationRole>>("account/roles");
        }

        public async Task CreateRole(ApplicationRole role)
        {
            await Check(await httpClient.PostAsJsonAsync("account/roles", role));
        }

        public async Task DeleteRole(string id)
        {
            await Check(await httpClient.DeleteAsync($"account/roles/{Uri.EscapeDataString(id)}"));
        }

        public async Task ChangePassword(string oldPassword, string newPassword)
        {
            // Sent as form fields, which match the server action's simple string parameters.
            await Post("account/changepassword", new() { ["oldPassword"] = oldPassword, ["newPassword"] = newPassword });
        }

        public async Task Register(string email, string password)
        {
            await Post("account/register", new() { ["email"] = email, ["password"] = password });
        }

        public async Task ResetPassword(string email)
        {
            await Post("account/resetpassword", new() { ["email"] = email });
        }

        private async Task Post(string url, Dictionary<string, string> fields)
        {
            await Check(await httpClient.PostAsync(url, new FormUrlEncodedContent(fields)));
        }

        /// <summary>
        /// The thrown message is the server's text, which pages show as ex.Message.
        /// </summary>
        private static async Task Check(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Gives the router and the Authorize attributes the user that SecurityService reads.
    /// </summary>
    public class ApplicationAuthenticationStateProvider : AuthenticationStateProvider
    {
        private readonly SecurityService securityService;

        public ApplicationAuthenticationStateProvider(SecurityService securityService)
        {
            this.securityService = securityService;
        }

        /// <summary>
        /// Each call goes back to the server, so every evaluation costs one request but never
        /// reuses stale state.
        /// </summary>
        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            return new AuthenticationState(await securityService.InitializeAsync());
        }
    }
}
