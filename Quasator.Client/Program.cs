/*
 * Startup of the WebAssembly client: mounts App and HeadOutlet, registers Radzen's services with a
 * cookie-kept theme, and creates one HttpClient rooted at the host's base address. That client is
 * shared by quasatorService and SecurityService, and SecurityService's principal reaches the
 * Authorize checks through the registered authentication state provider.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Quasator.Client;
using Radzen;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// Dialog, notification, tooltip, context menu and theme services; the theme is kept in a cookie.
builder.Services.AddRadzenComponents();
builder.Services.AddRadzenCookieThemeService(options =>
{
    options.Name = "QuasatorTheme";
    options.Duration = TimeSpan.FromDays(365);
});

// Relative request paths such as "account/users" resolve against this base address.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<quasatorService>();
builder.Services.AddScoped<SecurityService>();
builder.Services.AddAuthorizationCore();
// Replaces the default provider, so authorization asks SecurityService, and through it the server,
// who is signed in.
builder.Services.AddScoped<AuthenticationStateProvider, ApplicationAuthenticationStateProvider>();

await builder.Build().RunAsync();
