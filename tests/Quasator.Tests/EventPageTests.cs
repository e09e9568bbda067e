/*
 * Drives the client's Home, Events and ShowEvent pages through bUnit. Each test seeds rows through
 * the data API with PageContext.Post, then checks the rendered markup and, where a write matters,
 * reads the OData sets back from the server. Each test builds its own PageContext over the factory
 * that xUnit shares across the class. Page actions go through PageContext's Settle, Click, Choose,
 * Save and Delete helpers, which wait for the markup to stop changing before they act, so a
 * pending render cannot replace the element being used.
 */
extern alias client;
using Bunit;
using client::Quasator.Client.Pages.Transactional.Event;
using System.Net.Http.Json;
using System.Text.Json;
using Radzen.Blazor;
using static Quasator.Tests.PageContext;

namespace Quasator.Tests;

/// <summary>
/// Home, the Events page's grid and map, an event's actions and ShowEvent against the real server.
/// </summary>
public class EventPageTests : IClassFixture<QuasatorFactory>
{
    readonly QuasatorFactory factory;

    public EventPageTests(QuasatorFactory factory) => this.factory = factory;

    [Fact]
    public async Task HomeCountsEventsAndGroupsThemByType()
    {
        using var context = new PageContext(factory);
        var fire = await context.Post("TypeOfEvents", new { Name = "Wildfire" });
        var flood = await context.Post("TypeOfEvents", new { Name = "River flood" });
        // The count is read before the three events are added, so the heading is expected to grow
        // by three whatever events the server already holds: a total of 5 expects "8".
        var total = (await context.Http.GetFromJsonAsync<JsonElement>("odata/quasator/Events?$count=true")).GetProperty("@odata.count").GetInt32();
        // Wildfire gets two events and River flood one, but the legend check asserts only that
        // both names appear, not their counts.
        foreach (var type in new[] { fire, fire, flood })
            await context.Post("Events", new { TypeOfEventId = type, Observation = "seen" });

        var page = context.Render<client::Quasator.Client.Pages.Index>();

        // WaitForAssertion retries after each render until the heading matches or the context's
        // 15-second wait runs out.
        page.WaitForAssertion(() => Assert.Equal($"{total + 3}", page.Find("h2").TextContent));
        var legend = page.Find(".rz-legend-items").TextContent;
        Assert.Contains("Wildfire", legend);
        Assert.Contains("River flood", legend);
    }

    [Fact]
    public async Task EventsGridListsAddsEditsAndDeletes()
    {
        using var context = new PageContext(factory);
        var type = await context.Post("TypeOfEvents", new { Name = "Earthquake" });
        await context.Post("Events", new { TypeOfEventId = type, Observation = "cracked wall" });

        var page = context.Render<Events>();
        // The grid fills asynchronously, so the seeded row is awaited before any button is
        // pressed.
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("cracked wall")));

        // Add opens its form in the Dialogs host; the type is picked in the lookup drop-down
        // before Save fills Observation and submits the newest form.
        Click(page, "Add");
        context.Choose(context.Dialogs, "TypeOfEventId", "Earthquake");
        context.Save(("Observation", "fallen bridge"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("fallen bridge") && row.Contains("Earthquake")));

        // Open double-clicks the row's last cell to reach the edit dialog, whose Observation Save
        // then overwrites.
        Open(page, "fallen bridge");
        context.Save(("Observation", "fallen footbridge"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("fallen footbridge")));

        context.Delete(page, "cracked wall");
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains("cracked wall")));
        // Filtering by this test's own type key leaves out every other event, so exactly one must
        // remain and it must carry the edited text.
        var stored = await context.Http.GetFromJsonAsync<JsonElement>($"odata/quasator/Events?$filter=TypeOfEventId eq {type}");
        Assert.Equal("fallen footbridge", Assert.Single(stored.GetProperty("value").EnumerateArray()).GetProperty("Observation").GetString());

        // Eleven more events under the type make twelve rows with the one left above. The grid
        // must still show ten rows after the first render and after a map search.
        for (var i = 0; i < 11; i++)
            await context.Post("Events", new { TypeOfEventId = type, Observation = $"aftershock {i}" });
        var paged = context.Render<Events>();
        paged.WaitForAssertion(() => Assert.Contains("aftershock", paged.Markup));
        // Settle lets the markup stop changing, so the rows are counted from the finished render.
        Settle(paged);
        Assert.Equal(10, Rows(paged).Count());
        await Search(paged);
        Assert.Equal(10, Rows(paged).Count());
    }

    /// <summary>
    /// Presses the map's Search button and waits until its handler is done.
    /// </summary>
    static async Task Search(IRenderedComponent<Events> page)
    {
        // Settling first keeps the search button from being found in markup that a pending render
        // is about to replace.
        Settle(page);
        // Finding and clicking inside one InvokeAsync leaves no render between the two steps, and
        // awaiting ClickAsync runs the click handler through to its end.
        await page.InvokeAsync(() => page.FindAll("button").Single(button => button.TextContent.Trim() == "search").ClickAsync(new()));
    }

    [Fact]
    public async Task MapSearchShowsTheEventsOfTheChosenTypeOrStatusAndOpensOne()
    {
        using var context = new PageContext(factory);
        await context.SignInAsNewUser("map@example.com");
        var landslide = await context.Post("TypeOfEvents", new { Name = "Landslide" });
        // Blackout and Sinkhole carry a black-filled SVG that becomes the marker label; Landslide
        // has none.
        var blackout = await context.Post("TypeOfEvents", new { Name = "Blackout", svg = "<svg><path fill=\"#000000\"/></svg>" });
        var sinkhole = await context.Post("TypeOfEvents", new { Name = "Sinkhole", svg = "<svg><circle fill=\"#000000\"/></svg>" });
        var reported = await context.Post("Statuses", new { Name = "Reported", Color = "#ff0000" });
        var repaired = await context.Post("Statuses", new { Name = "Repaired", Color = "#00ff00" });
        var slide = await context.Post("Events", new { TypeOfEventId = landslide, Observation = "road blocked" });
        // The two Blackout events differ only in status, red Reported and green Repaired, so a
        // status choice can tell them apart.
        var dark = await context.Post("Events", new { TypeOfEventId = blackout, StatusId = reported, Observation = "no power" });
        await context.Post("Events", new { TypeOfEventId = blackout, StatusId = repaired, Observation = "power back" });
        var hole = await context.Post("Events", new { TypeOfEventId = sinkhole, Observation = "street gone" });

        var page = context.Render<Events>();
        var map = page.FindComponent<RadzenGoogleMap>();
        // Markers are titled "key,type name", so each event is found by the key Post returned and
        // its type's name.
        RadzenGoogleMapMarker Marker(string title) => map.Instance.Data.Single(marker => marker.Title == title);
        // Waiting for the Reported blackout's marker ensures the map's data has loaded before
        // labels are read.
        page.WaitForAssertion(() => Marker($"{dark},Blackout"));
        var firstLoad = Marker($"{dark},Blackout").Label;
        // The status colour keeps the quotes, so the browser still reads "/>" as the tag's end.
        Assert.Equal("<svg><path fill=\"#ff0000\"/></svg>", firstLoad);
        // An event with no status keeps its type's black fill.
        Assert.Equal("<svg><circle fill=\"#000000\"/></svg>", Marker($"{hole},Sinkhole").Label);

        // Choosing Landslide, Sinkhole and Reported should show both chosen types' events and the
        // Reported blackout, but not the Repaired one. Both title lists are sorted, so marker
        // order does not matter.
        Click(page, () => page.Find("li[aria-label=Landslide]"));
        Click(page, () => page.Find("li[aria-label=Sinkhole]"));
        Click(page, () => page.Find("li[aria-label=Reported]"));
        await Search(page);
        Assert.Equal(new[] { $"{slide},Landslide", $"{dark},Blackout", $"{hole},Sinkhole" }.Order(), map.Instance.Data.Select(marker => marker.Title).Order());
        // The search rebuilds the label the same way as the first load: red fill in place of black
        // for the Reported status.
        Assert.Equal(firstLoad, Marker($"{dark},Blackout").Label);
        Assert.Equal("<svg><circle fill=\"#000000\"/></svg>", Marker($"{hole},Sinkhole").Label);

        // The click is raised through the map's MarkerClick callback on the renderer's thread; the
        // task is not awaited, and the dialog is then waited for by the event's observation.
        _ = map.InvokeAsync(() => map.Instance.MarkerClick.InvokeAsync(Marker($"{dark},Blackout")));
        context.Dialogs.WaitForAssertion(() => Assert.Contains("no power", context.Dialogs.Markup));
    }

    /// <summary>
    /// Posts through the HttpClient that was just signed in. The observation holds the email, so
    /// each test finds its own event on the page.
    /// </summary>
    async Task<long> SignedInEvent(PageContext context, string email)
    {
        await context.SignInAsNewUser(email);
        var type = await context.Post("TypeOfEvents", new { Name = "Storm" });
        return await context.Post("Events", new { TypeOfEventId = type, Observation = $"roof of {email}" });
    }

    [Fact]
    public async Task ShowEventTogglesThumbsAndSavesTheStatus()
    {
        using var context = new PageContext(factory);
        var id = await SignedInEvent(context, "thumbs@example.com");
        await context.Post("Statuses", new { Name = "Closed", Color = "#00ff00" });
        var retired = await context.Post("Statuses", new { Name = "Retired", Color = "#888888" });

        var page = context.Render<ShowEvent>(parameters => parameters.Add(p => p.Id, id));
        // Badges reads the counter texts in page order. The first counter follows thumb_up and the
        // second follows thumb_down.
        string[] Badges() => page.FindAll(".rz-badge").Select(badge => badge.TextContent).ToArray();
        page.WaitForAssertion(() => Assert.Contains("roof of thumbs@example.com", page.Markup));

        Click(page, "thumb_up");
        page.WaitForAssertion(() => Assert.Equal(new[] { "1", "0", "0" }, Badges()));
        // A second thumb_up takes the count back to zero, so a repeated press undoes the vote.
        Click(page, "thumb_up");
        page.WaitForAssertion(() => Assert.Equal(new[] { "0", "0", "0" }, Badges()));
        Click(page, "thumb_down");
        page.WaitForAssertion(() => Assert.Equal(new[] { "0", "1", "0" }, Badges()));

        Click(page, "edit");
        // The status is chosen in the edit form's input named TypeOfEventId.
        context.Choose(page, "TypeOfEventId", "Retired");
        // Deleting Retired on the server after it was chosen makes the save point at a row that no
        // longer exists. The page must then report failure and keep the form open, shown by the
        // input still being there.
        await context.Http.DeleteAsync($"odata/quasator/Statuses({retired})");
        Click(page, "save");
        context.Notifications.WaitForAssertion(() => Assert.Contains("Unable to save Event", context.Notifications.Markup));
        Assert.NotEmpty(page.FindAll("input[name=TypeOfEventId]"));
        context.Choose(page, "TypeOfEventId", "Closed");
        Click(page, "save");
        page.WaitForAssertion(() => Assert.Contains("Closed", page.Markup));
        // $expand=Status reads the saved status by name, proving the second save reached the
        // server.
        var stored = await context.Http.GetFromJsonAsync<JsonElement>($"odata/quasator/Events({id})?$expand=Status");
        Assert.Equal("Closed", stored.GetProperty("Status").GetProperty("Name").GetString());
    }

    [Fact]
    public async Task ShowEventCommentsListAddEditAndDelete()
    {
        using var context = new PageContext(factory);
        var id = await SignedInEvent(context, "comments@example.com");
        await context.Post("EventActions", new { EventId = id, TypeOfActionId = 1, Comment = "first look" });

        var page = context.Render<ShowEvent>(parameters => parameters.Add(p => p.Id, id));
        page.WaitForAssertion(() => Assert.Contains("roof of comments@example.com", page.Markup));
        // The comment button opens the event's actions in a dialog, so the rest of the test works
        // in the Dialogs host.
        Click(page, "comment");
        var dialogs = context.Dialogs;
        dialogs.WaitForAssertion(() => Assert.Contains(Rows(dialogs), row => row.Contains("first look")));

        Click(dialogs, "Add");
        context.Choose(dialogs, "TypeOfActionId", "Comment");
        // The add form also asks for the event, which is picked by its unique observation.
        context.Choose(dialogs, "EventId", "roof of comments@example.com");
        context.Save(("Comment", "second look"));
        dialogs.WaitForAssertion(() => Assert.Contains(Rows(dialogs), row => row.Contains("second look")));

        Open(dialogs, "second look");
        context.Save(("Comment", "closer look"));
        dialogs.WaitForAssertion(() => Assert.Contains(Rows(dialogs), row => row.Contains("closer look")));

        context.Delete(dialogs, "first look");
        dialogs.WaitForAssertion(() => Assert.DoesNotContain(Rows(dialogs), row => row.Contains("first look")));
        // Filtering by this event's key leaves only its actions: the edited one remains and the
        // deleted one is gone.
        var stored = await context.Http.GetFromJsonAsync<JsonElement>($"odata/quasator/EventActions?$filter=EventId eq {id}");
        Assert.Equal("closer look", Assert.Single(stored.GetProperty("value").EnumerateArray()).GetProperty("Comment").GetString());
    }
}
