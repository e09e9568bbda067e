using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.OData;
using Microsoft.EntityFrameworkCore;
using Microsoft.OData.ModelBuilder;
using Quasator.Server.Data;
using Quasator.Server.Models;
using Quasator.Server.Models.quasator;

var builder = WebApplication.CreateBuilder(args);

// SQLite stands in for SQL Server: both contexts share the one database file.
var connectionString = builder.Configuration.GetConnectionString("quasatorConnection");
builder.Services.AddDbContext<quasatorContext>(options => options.UseSqlite(connectionString));
builder.Services.AddDbContext<ApplicationIdentityDbContext>(options => options.UseSqlite(connectionString));

// Sign-in needs a confirmed e-mail; the default token providers make the e-mailed codes and links.
builder.Services.AddIdentity<ApplicationUser, ApplicationRole>(options => options.SignIn.RequireConfirmedEmail = true)
    .AddEntityFrameworkStores<ApplicationIdentityDbContext>()
    .AddDefaultTokenProviders();
builder.Services.ConfigureApplicationCookie(options =>
{
    // The client's API calls get a status code instead of a redirect to a server login page.
    options.Events.OnRedirectToLogin = context => { context.Response.StatusCode = StatusCodes.Status401Unauthorized; return Task.CompletedTask; };
    options.Events.OnRedirectToAccessDenied = context => { context.Response.StatusCode = StatusCodes.Status403Forbidden; return Task.CompletedTask; };
});

var oDataBuilder = new ODataConventionModelBuilder();
oDataBuilder.EntitySet<Event>("Events");
oDataBuilder.EntitySet<EventAction>("EventActions");
oDataBuilder.EntitySet<EventFile>("EventFiles");
oDataBuilder.EntitySet<Quasator.Server.Models.quasator.File>("Files");
oDataBuilder.EntitySet<PoliDiv>("PoliDivs");
oDataBuilder.EntitySet<PoliDivEntity>("PoliDivEntities");
oDataBuilder.EntitySet<Status>("Statuses");
oDataBuilder.EntitySet<TypeOfAction>("TypeOfActions");
oDataBuilder.EntitySet<TypeOfEvent>("TypeOfEvents");
oDataBuilder.EntitySet<AspNetUser>("AspNetUsers");
oDataBuilder.EntitySet<AspNetRole>("AspNetRoles");
oDataBuilder.EntitySet<AspNetUserRole>("AspNetUserRoles");

// CSV for the exports and for the data API's sets asked for as text/csv.
builder.Services.AddControllers(options => options.OutputFormatters.Add(new CsvDataContractSerializerOutputFormatter())).AddOData(options =>
{
    options.AddRouteComponents("odata/quasator", oDataBuilder.GetEdmModel())
        .Count().Filter().OrderBy().Expand().Select().SetMaxTop(null);
    // Dates are stored as UTC (the schema's CURRENT_TIMESTAMP), so they are read and written as UTC.
    options.TimeZone = TimeZoneInfo.Utc;
});

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var schema = System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "quasator.sql"));
    scope.ServiceProvider.GetRequiredService<quasatorContext>().Database.ExecuteSqlRaw(schema);
}

// The client: its framework files, its static files, and index.html for its own routes.
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

app.UseAuthentication();
app.UseAuthorization();

app.MapControllers();
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program { }
