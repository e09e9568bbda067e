using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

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

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        System.IO.File.Delete(database);
    }
}
