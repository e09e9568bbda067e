/*
 * Server endpoints for an account's own session, built on ASP.NET Core Identity. Login signs in
 * with a password. When two-factor is required, it mails a code and sends the browser to the code
 * page, where VerifySecurityCode completes the sign-in. The browser flows never return an error
 * status; they redirect to the login page with an error or info query value through
 * RedirectWithMessage. The other actions answer through Answer, which ApplicationUsersController
 * shares, and all mail goes through SendMail.
 */
using System.Net;
using System.Net.Mail;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Quasator.Server.Models;

namespace Quasator.Server.Controllers
{
    /// <summary>
    /// Sign-in by form post, the e-mailed two-factor code, sign-out, the current user, and the
    /// account's own password and registration. Mail goes through the SMTP server of the "Smtp"
    /// settings.
    /// </summary>
    [Route("account")]
    public partial class AccountController : Controller
    {
        private readonly UserManager<ApplicationUser> userManager;
        private readonly SignInManager<ApplicationUser> signInManager;
        private readonly IConfiguration configuration;

        public AccountController(UserManager<ApplicationUser> userManager, SignInManager<ApplicationUser> signInManager, IConfiguration configuration)
        {
            this.userManager = userManager;
            this.signInManager = signInManager;
            this.configuration = configuration;
        }

        [HttpPost("login")]
        public async Task<IActionResult> Login(string userName, string password, string redirectUrl)
        {
            // Null fields become empty strings, so Identity just reports a failed sign-in. The two
            // false arguments give a non-persistent cookie and no lockout counting on failure.
            var result = await signInManager.PasswordSignInAsync(userName ?? "", password ?? "", false, false);

            if (result.Succeeded)
                return LocalRedirect(Url.IsLocalUrl(redirectUrl) ? redirectUrl : "~/");

            if (result.RequiresTwoFactor)
            {
                // The password has already matched this user name, so the lookup finds the account
                // that the code is generated for.
                var user = await userManager.FindByNameAsync(userName);
                var code = await userManager.GenerateTwoFactorTokenAsync(user, TokenOptions.DefaultEmailProvider);
                await SendMail(user.Email, "Your security code", $"Your security code is {code}");
                // The e-mail is only for the code page. VerifySecurityCode relies on the
                // two-factor state that PasswordSignInAsync left, not on this value.
                return Redirect($"~/securitycode?email={Uri.EscapeDataString(user.Email)}");
            }

            // IsNotAllowed covers an unconfirmed e-mail; bad credentials, lockout and other
            // failures all get the generic message.
            return RedirectWithMessage("error", result.IsNotAllowed ? "User email not confirmed" : "Invalid user or password");
        }

        [HttpPost("verifysecuritycode")]
        public async Task<IActionResult> VerifySecurityCode(string code)
        {
            // Completes the sign-in pending from Login's two-factor step; without that pending
            // state it fails and the error redirect follows.
            var result = await signInManager.TwoFactorSignInAsync(TokenOptions.DefaultEmailProvider, code ?? "", false, false);

            return result.Succeeded ? LocalRedirect("~/") : RedirectWithMessage("error", "Invalid security code");
        }

        [HttpGet("logout")]
        public async Task<IActionResult> Logout()
        {
            await signInManager.SignOutAsync();
            return LocalRedirect("~/");
        }

        /// <summary>
        /// The signed-in user as the client's authentication state needs it.
        /// </summary>
        [HttpGet("currentuser")]
        public IActionResult CurrentUser()
        {
            // Anonymous callers get IsAuthenticated false, null Id and Name, and no roles, which
            // the client turns into an empty identity.
            return Ok(new
            {
                IsAuthenticated = User.Identity?.IsAuthenticated == true,
                Id = userManager.GetUserId(User),
                Name = User.Identity?.Name,
                Roles = User.FindAll(ClaimTypes.Role).Select(claim => claim.Value)
            });
        }

        [Authorize]
        [HttpPost("changepassword")]
        public async Task<IActionResult> ChangePassword(string oldPassword, string newPassword)
        {
            var user = await userManager.GetUserAsync(User);
            // Authorize ensures a signed-in principal here. A refusal, such as a wrong old
            // password, comes back as 400 text through Answer.
            return Answer(await userManager.ChangePasswordAsync(user, oldPassword ?? "", newPassword ?? ""));
        }

        /// <summary>
        /// Creates the account unconfirmed and mails the link that confirms it.
        /// </summary>
        [HttpPost("register")]
        public async Task<IActionResult> Register(string email, string password)
        {
            var user = new ApplicationUser { UserName = email, Email = email };
            // Creation validates the password; on failure no mail is sent and the errors are
            // returned.
            var result = await userManager.CreateAsync(user, password ?? "");

            if (result.Succeeded)
            {
                var code = await userManager.GenerateEmailConfirmationTokenAsync(user);
                // An absolute link to ConfirmEmail with the user id and token in its query, built
                // with the request's scheme.
                var link = Url.Action(nameof(ConfirmEmail), "Account", new { userId = user.Id, code }, Request.Scheme);
                await SendMail(user.Email, "Confirm your registration", $"Please confirm your registration by following this link: {link}");
            }

            return Answer(result);
        }

        [HttpGet("confirmemail")]
        public async Task<IActionResult> ConfirmEmail(string userId, string code)
        {
            var user = await userManager.FindByIdAsync(userId ?? "");
            // An unknown user id counts as a failed confirmation, so both cases show the same
            // message.
            var result = user == null ? IdentityResult.Failed() : await userManager.ConfirmEmailAsync(user, code ?? "");

            return result.Succeeded
                ? RedirectWithMessage("info", "Your registration has been confirmed")
                : RedirectWithMessage("error", "Invalid user or confirmation code");
        }

        /// <summary>
        /// Sets a newly generated password on the account of that e-mail and mails it.
        /// </summary>
        [HttpPost("resetpassword")]
        public async Task<IActionResult> ResetPassword(string email)
        {
            var user = await userManager.FindByEmailAsync(email ?? "");

            // Unlike the browser flows, an unknown e-mail is answered directly as 400.
            if (user == null)
                return BadRequest("Invalid user email");

            // Random characters, then one of each kind that the password rules require.
            var password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(12)) + "Aa1!";
            // 12 random bytes give 16 base64 characters, so the password is 20 long. A fresh reset
            // token is generated and spent at once, so no link round-trip is needed.
            var result = await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), password);

            if (result.Succeeded)
                await SendMail(user.Email, "Your new password", $"Your new password is {password}");

            return Answer(result);
        }

        private IActionResult RedirectWithMessage(string kind, string message)
        {
            // The message goes into the login page's query, e.g.
            // error=Invalid%20user%20or%20password.
            return Redirect($"~/login?{kind}={Uri.EscapeDataString(message)}");
        }

        /// <summary>
        /// 200, or 400 with Identity's descriptions of why it refused; ApplicationUsersController
        /// answers the same way.
        /// </summary>
        internal static IActionResult Answer(IdentityResult result)
        {
            // All error descriptions are joined with single spaces into one plain-text body.
            return result.Succeeded ? new OkResult() : new BadRequestObjectResult(string.Join(" ", result.Errors.Select(error => error.Description)));
        }

        private async Task SendMail(string to, string subject, string body)
        {
            var smtp = configuration.GetSection("Smtp");
            // A missing Port or EnableSsl setting reads as 0 or false. The client is disposed
            // after its single send.
            using var client = new SmtpClient(smtp["Host"], smtp.GetValue<int>("Port")) { EnableSsl = smtp.GetValue<bool>("EnableSsl") };

            // Credentials are set only when a user name is configured; otherwise the client sends
            // without them.
            if (!string.IsNullOrEmpty(smtp["UserName"]))
                client.Credentials = new NetworkCredential(smtp["UserName"], smtp["Password"]);

            await client.SendMailAsync(new MailMessage(smtp["From"], to, subject, body));
        }
    }
}
