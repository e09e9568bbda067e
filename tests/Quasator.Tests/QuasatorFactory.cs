using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Quasator.Server.Models;

namespace Quasator.Tests;

/// <summary>
/// The real server in process, on a SQLite file of its own that starts empty.
/// </summary>
public class QuasatorFactory : WebApplicationFactory<Program>
{
    readonly string database = Path.Combine(Path.GetTempPath(), $"quasator-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:quasatorConnection", $"Data Source={database};Pooling=False");
    }

    /// <summary>
    /// A confirmed user, made through the server's own UserManager.
    /// </summary>
    public async Task CreateUser(string email, string password, bool twoFactor = false)
    {
        using var scope = Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        var result = await users.CreateAsync(new ApplicationUser { UserName = email, Email = email, EmailConfirmed = true, TwoFactorEnabled = twoFactor }, password);
        Assert.True(result.Succeeded);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        System.IO.File.Delete(database);
    }
}
