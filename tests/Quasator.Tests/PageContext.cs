extern alias client;
using AngleSharp.Dom;
using Bunit;
using client::Quasator.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using System.Net.Http.Json;
using System.Text.Json;
using Radzen.Blazor;

namespace Quasator.Tests;

/// <summary>
/// Renders the client's pages with their services as the client's Program.cs joins them, the
/// HttpClient pointed at the real server in process. Dialogs open in the RadzenDialog host.
/// </summary>
public class PageContext : BunitContext
{
    public HttpClient Http { get; }

    public IRenderedComponent<RadzenDialog> Dialogs { get; }

    public PageContext(QuasatorFactory factory)
    {
        // Each wait covers requests to the server in process, which a loaded machine slows.
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        JSInterop.Mode = JSRuntimeMode.Loose;
        // A chart lays itself out in the size that the browser measures for it.
        JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new() { Width = 600, Height = 300 });
        Http = factory.CreateClient();
        Services.AddSingleton(Http);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        Services.AddRadzenComponents();
        Services.AddScoped<quasatorService>();
        Services.AddScoped<SecurityService>();
        Dialogs = Render<RadzenDialog>();
    }

    /// <summary>
    /// Creates a row through the data API and answers its key.
    /// </summary>
    public async Task<long> Post(string set, object row) =>
        (await (await Http.PostAsJsonAsync($"odata/quasator/{set}", row)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Id").GetInt64();

    /// <summary>
    /// Signs the HttpClient in and has SecurityService read the signed-in user, as the client does
    /// when it starts.
    /// </summary>
    public async Task SignIn(string email, string password)
    {
        await Http.PostAsync("account/login", new FormUrlEncodedContent(new Dictionary<string, string> { ["Username"] = email, ["Password"] = password }));
        var security = Services.GetRequiredService<SecurityService>();
        await security.InitializeAsync();
        Assert.Equal(email, security.User.Name);
    }

    /// <summary>
    /// Waits until the component's markup stops changing, so that what is found next stays.
    /// </summary>
    public static void Settle(IRenderedComponent<IComponent> component)
    {
        for (var markup = ""; markup != component.Markup; Thread.Sleep(300))
            markup = component.Markup;
    }

    public static IElement Row(IRenderedComponent<IComponent> page, string text)
    {
        Settle(page);
        return page.FindAll(".rz-data-row").Single(row => row.TextContent.Contains(text));
    }

    /// <summary>
    /// Double-clicks the row with that text, which opens its edit dialog.
    /// </summary>
    public static void Open(IRenderedComponent<IComponent> page, string text) =>
        Row(page, text).QuerySelector("td:last-child").DoubleClick();

    public static IEnumerable<string> Rows(IRenderedComponent<IComponent> page) =>
        page.FindAll(".rz-data-row").Select(row => row.TextContent);

    /// <summary>
    /// Fills the named inputs of the newest dialog and submits its form.
    /// </summary>
    public void Save(params (string Name, string Value)[] fields)
    {
        foreach (var field in fields)
            Dialogs.WaitForElement($"input[name={field.Name}]").Change(field.Value);
        Dialogs.FindAll("form").Last().Submit();
    }

    /// <summary>
    /// Searches the drop-down grid of the named field for that text and picks the row.
    /// </summary>
    public static void Choose(IRenderedComponent<IComponent> host, string name, string text)
    {
        IElement DropDown() => host.WaitForElement($"input[name={name}]").Closest(".rz-dropdown");
        DropDown().Click();
        Settle(host);
        DropDown().QuerySelector(".rz-lookup-search-input").Change(text);
        host.WaitForAssertion(() => Assert.Contains(text, DropDown().QuerySelector(".rz-data-grid").TextContent));
        Settle(host);
        DropDown().QuerySelectorAll(".rz-data-row td").Single(cell => cell.TextContent.Contains(text)).Click();
    }

    public static void Click(IRenderedComponent<IComponent> host, string text) =>
        host.FindAll("button").Single(button => button.TextContent.Contains(text)).Click();

    /// <summary>
    /// Clicks the delete button of the row with that text and confirms.
    /// </summary>
    public void Delete(IRenderedComponent<IComponent> page, string text)
    {
        Row(page, text).QuerySelector("button.rz-danger").Click();
        Dialogs.WaitForAssertion(() => Dialogs.FindAll("button").Single(button => button.TextContent.Trim() == "Ok").Click());
    }
}
