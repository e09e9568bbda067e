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
/// HttpClient pointed at the real server in process. Dialogs open in the RadzenDialog host, messages
/// in the RadzenNotification host.
/// </summary>
public class PageContext : BunitContext
{
    readonly QuasatorFactory factory;

    public HttpClient Http { get; }

    public IRenderedComponent<RadzenDialog> Dialogs { get; }

    public IRenderedComponent<RadzenNotification> Notifications { get; }

    public PageContext(QuasatorFactory factory)
    {
        // Each wait covers requests to the server in process, which a loaded machine slows.
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        this.factory = factory;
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
        Notifications = Render<RadzenNotification>();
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
    /// Makes a confirmed user with the password Secret1! and signs in as that user.
    /// </summary>
    public async Task SignInAsNewUser(string email)
    {
        await factory.CreateUser(email, "Secret1!");
        await SignIn(email, "Secret1!");
    }

    /// <summary>
    /// Waits until the component's markup stops changing, so that what is found next stays.
    /// </summary>
    public static void Settle(IRenderedComponent<IComponent> component)
    {
        for (var markup = ""; markup != component.Markup; Thread.Sleep(300))
            markup = component.Markup;
    }

    /// <summary>
    /// Finds and triggers in one turn of the renderer, so that no render comes between the two.
    /// </summary>
    public static void Act(IRenderedComponent<IComponent> component, Action action) =>
        component.InvokeAsync(action).GetAwaiter().GetResult();

    public static IElement Row(IRenderedComponent<IComponent> page, string text) =>
        page.FindAll(".rz-data-row").Single(row => row.TextContent.Contains(text));

    /// <summary>
    /// Clicks the element that find gives, once the page has settled.
    /// </summary>
    public static void Click(IRenderedComponent<IComponent> page, Func<IElement> find)
    {
        Settle(page);
        Act(page, () => find().Click());
    }

    public static void Click(IRenderedComponent<IComponent> host, string text) =>
        Click(host, () => host.FindAll("button").Single(button => button.TextContent.Contains(text)));

    /// <summary>
    /// Double-clicks the row with that text, which opens its edit dialog.
    /// </summary>
    public static void Open(IRenderedComponent<IComponent> page, string text)
    {
        Settle(page);
        Act(page, () => Row(page, text).QuerySelector("td:last-child").DoubleClick());
    }

    public static IEnumerable<string> Rows(IRenderedComponent<IComponent> page) =>
        page.FindAll(".rz-data-row").Select(row => row.TextContent);

    /// <summary>
    /// Sets the named input of the component, once it is there and the component has settled.
    /// </summary>
    public static void Fill(IRenderedComponent<IComponent> host, string name, string value)
    {
        host.WaitForElement($"input[name={name}]");
        Settle(host);
        Act(host, () => host.Find($"input[name={name}]").Change(value));
    }

    /// <summary>
    /// Fills the named inputs of the newest dialog and submits its form.
    /// </summary>
    public void Save(params (string Name, string Value)[] fields)
    {
        foreach (var field in fields)
            Fill(Dialogs, field.Name, field.Value);
        Act(Dialogs, () => Dialogs.FindAll("form").Last().Submit());
    }

    /// <summary>
    /// Searches the drop-down grid of the named field for that text, waits until it lists only
    /// rows that hold the text, and picks the row. The grid reads the typed text from the browser.
    /// </summary>
    public void Choose(IRenderedComponent<IComponent> host, string name, string text)
    {
        IElement DropDown() => host.Find($"input[name={name}]").Closest(".rz-dropdown");
        host.WaitForElement($"input[name={name}]");
        Click(host, DropDown);
        Settle(host);
        JSInterop.Setup<string>("Radzen.getInputValue", _ => true).SetResult(text);
        Act(host, () => DropDown().QuerySelector(".rz-lookup-search-input").Input(text));
        host.WaitForAssertion(() =>
        {
            var rows = DropDown().QuerySelectorAll(".rz-data-row");
            Assert.NotEmpty(rows);
            Assert.All(rows, row => Assert.Contains(text, row.TextContent));
        });
        Click(host, () => DropDown().QuerySelectorAll(".rz-data-row td").Single(cell => cell.TextContent.Contains(text)));
    }

    /// <summary>
    /// Clicks the delete button of the row with that text and confirms.
    /// </summary>
    public void Delete(IRenderedComponent<IComponent> page, string text)
    {
        Click(page, () => Row(page, text).QuerySelector("button.rz-danger"));
        Dialogs.WaitForAssertion(() => Act(Dialogs, () => Dialogs.FindAll("button").Single(button => button.TextContent.Trim() == "Ok").Click()));
    }
}
