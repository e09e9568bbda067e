extern alias client;
using Bunit;
using client::Quasator.Client.Pages.Configuration.PoliDiv;
using client::Quasator.Client.Pages.Configuration.TypeOfAction;
using client::Quasator.Client.Pages.Configuration.TypeOfEvent;
using System.Net.Http.Json;
using System.Text.Json;
using static Quasator.Tests.PageContext;

namespace Quasator.Tests;

/// <summary>
/// The configuration pages against the real server: each lists, adds, edits and deletes.
/// </summary>
public class ConfigurationPageTests : IClassFixture<QuasatorFactory>
{
    readonly QuasatorFactory factory;

    public ConfigurationPageTests(QuasatorFactory factory) => this.factory = factory;

    async Task<string[]> Stored(PageContext context, string set, string field) =>
        (await context.Http.GetFromJsonAsync<JsonElement>($"odata/quasator/{set}")).GetProperty("value").EnumerateArray()
            .Select(row => row.GetProperty(field).GetString()).ToArray();

    [Fact]
    public async Task TypeOfEventsListsAddsEditsAndDeletes()
    {
        using var context = new PageContext(factory);
        await context.Http.PostAsJsonAsync("odata/quasator/TypeOfEvents", new { Name = "Fire" });

        var page = context.Render<TypeOfEvents>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Fire")));

        Click(page, "Add");
        context.Save(("Name", "Flood"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Flood")));

        Open(page, "Flood");
        context.Save(("Name", "Flash flood"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Flash flood")));

        context.Delete(page, "Fire");
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains("Fire")));

        Assert.Equal(new[] { "Flash flood" }, await Stored(context, "TypeOfEvents", "Name"));
    }

    [Fact]
    public async Task TypeOfActionsListsAddsEditsAndDeletes()
    {
        using var context = new PageContext(factory);

        var page = context.Render<TypeOfActions>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Thumbs")));

        Click(page, "Add");
        context.Save(("Name", "Escalate"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Escalate")));

        Open(page, "Escalate");
        context.Save(("Name", "Escalated"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Escalated")));
        Assert.Contains("Escalated", await Stored(context, "TypeOfActions", "Name"));

        context.Delete(page, "Escalated");
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains("Escalated")));
        Assert.Equal(new[] { "Comment", "Thumbs" }, await Stored(context, "TypeOfActions", "Name"));
    }

    [Fact]
    public async Task PoliDivsListAddEditDeleteAndTheirEntities()
    {
        using var context = new PageContext(factory);
        await context.Http.PostAsJsonAsync("odata/quasator/PoliDivs", new { Name = "North", Code = "N" });

        var page = context.Render<PoliDivs>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("North")));

        Click(page, "Add");
        context.Choose(context.Dialogs, "ParentId", "Nort");
        context.Save(("Name", "South"), ("Code", "S"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("South")));

        Open(page, "South");
        context.Choose(context.Dialogs, "ParentId", "Nort");
        context.Save(("Name", "Deep South"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Deep South")));
        Assert.Equal(new[] { "Deep South" }, await Stored(context, "PoliDivs?$filter=PoliDiv1/Name eq 'North'", "Name"));

        Click(page, () => Row(page, "North").QuerySelector(".rz-row-toggler"));
        Click(page, () => page.FindAll("button").Last(button => button.TextContent.Contains("Add")));
        context.Save(("Name", "Town hall"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Town hall")));
        Assert.Contains("Town hall", await Stored(context, "PoliDivEntities?$filter=PoliDiv/Code eq 'N'", "Name"));

        context.Delete(page, "Town hall");
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains("Town hall")));

        context.Delete(page, "Deep South");
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains("Deep South")));
        Assert.Equal(new[] { "North" }, await Stored(context, "PoliDivs", "Name"));
    }
}
