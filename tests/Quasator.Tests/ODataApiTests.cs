/*
 * Exercises the OData sets under odata/quasator through the server in process. The client's base
 * address ends in that path, so each test names a set or key relatively. Post asserts 201 Created
 * and returns the created entity's JSON, whose Id later requests use as a key. Get reads any
 * relative URL as JSON. The tests cover filtering with counts, key reads with $expand, PATCH and
 * PUT, DELETE, string and composite keys, and writes the server refuses with 400.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Quasator.Tests;

/// <summary>
/// The OData data API under odata/quasator, through the real server and database.
/// </summary>
public class ODataApiTests : IClassFixture<QuasatorFactory>
{
    readonly HttpClient client;

    public ODataApiTests(QuasatorFactory factory)
    {
        // The trailing slash matters: without it, resolving "Statuses" would replace the quasator
        // segment instead of appending to it.
        client = factory.CreateClient(new() { BaseAddress = new Uri("http://localhost/odata/quasator/") });
    }

    async Task<JsonElement> Post(string set, object body)
    {
        var response = await client.PostAsJsonAsync(set, body);
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    async Task<JsonElement> Get(string url) => await client.GetFromJsonAsync<JsonElement>(url);

    [Fact]
    public async Task ListFiltersCountsAndFillsCreatedAt()
    {
        await Post("TypeOfEvents", new { Name = "fire alarm" });
        await Post("TypeOfEvents", new { Name = "flood" });

        // Of the two types posted here, only "fire alarm" contains "fire", so the count must be 1;
        // $count=true adds @odata.count beside value.
        var list = await Get("TypeOfEvents?$filter=contains(Name,'fire')&$count=true");

        Assert.Equal(1, list.GetProperty("@odata.count").GetInt32());
        var row = Assert.Single(list.GetProperty("value").EnumerateArray());
        Assert.Equal("fire alarm", row.GetProperty("Name").GetString());
        // CreatedAt is not posted, so the server fills it. Duration makes the five-minute window
        // hold whichever side of the test clock the value falls.
        Assert.True((DateTimeOffset.UtcNow - row.GetProperty("CreatedAt").GetDateTimeOffset()).Duration() < TimeSpan.FromMinutes(5));
    }

    [Fact]
    public async Task GetByKeyExpandsNavigations()
    {
        var type = await Post("TypeOfEvents", new { Name = "landslide" });
        var status = await Post("Statuses", new { Name = "Open", Color = "#ff0000" });
        var _event = await Post("Events", new { TypeOfEventId = type.GetProperty("Id").GetInt64(), StatusId = status.GetProperty("Id").GetInt64(), Observation = "road blocked" });
        var parent = await Post("PoliDivs", new { Name = "Region", Code = "R1" });
        await Post("PoliDivs", new { Name = "Town", Code = "T1", ParentId = parent.GetProperty("Id").GetInt64() });

        // The Id element is written into the key as its raw JSON number.
        var read = await Get($"Events({_event.GetProperty("Id")})?$expand=TypeOfEvent,Status");
        // PoliDiv1 expands to the parent set by ParentId, so the town's expansion must show the
        // region's code R1.
        var towns = await Get("PoliDivs?$filter=Code eq 'T1'&$expand=PoliDiv1");

        Assert.Equal("road blocked", read.GetProperty("Observation").GetString());
        Assert.Equal("landslide", read.GetProperty("TypeOfEvent").GetProperty("Name").GetString());
        Assert.Equal("#ff0000", read.GetProperty("Status").GetProperty("Color").GetString());
        Assert.Equal("R1", towns.GetProperty("value")[0].GetProperty("PoliDiv1").GetProperty("Code").GetString());
    }

    [Fact]
    public async Task PatchAndPutChangeTheRow()
    {
        var status = await Post("Statuses", new { Name = "New", Color = "blue" });
        var id = status.GetProperty("Id").GetInt64();

        // PATCH sends only Name, so Color stays blue; PUT sends the whole row with its Id and
        // replaces both fields.
        var patched = await client.PatchAsJsonAsync($"Statuses({id})", new { Name = "Closed" });
        var afterPatch = await Get($"Statuses({id})");
        var put = await client.PutAsJsonAsync($"Statuses({id})", new { Id = id, Name = "Reopened", Color = "green" });
        var afterPut = await Get($"Statuses({id})");

        Assert.True(patched.IsSuccessStatusCode);
        Assert.Equal("Closed", afterPatch.GetProperty("Name").GetString());
        Assert.Equal("blue", afterPatch.GetProperty("Color").GetString());
        Assert.True(put.IsSuccessStatusCode);
        Assert.Equal("Reopened", afterPut.GetProperty("Name").GetString());
        Assert.Equal("green", afterPut.GetProperty("Color").GetString());
    }

    [Fact]
    public async Task DeleteRemovesTheRow()
    {
        var type = await Post("TypeOfActions", new { Name = "Escalate" });

        // After the 204 delete, a read of the same key must answer 404.
        var deleted = await client.DeleteAsync($"TypeOfActions({type.GetProperty("Id")})");
        var read = await client.GetAsync($"TypeOfActions({type.GetProperty("Id")})");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, read.StatusCode);
    }

    [Fact]
    public async Task StringAndCompositeKeysAddress()
    {
        await Post("AspNetUsers", new { Id = "user-1", UserName = "ana@example.com" });
        await Post("AspNetRoles", new { Id = "role-1", Name = "Admin" });
        await Post("AspNetUserRoles", new { UserId = "user-1", RoleId = "role-1" });

        var user = await Get("AspNetUsers('user-1')?$expand=AspNetUserRoles($expand=AspNetRole)");
        // The composite key names each part in the URL, UserId and RoleId, both as quoted strings.
        var deleted = await client.DeleteAsync("AspNetUserRoles(UserId='user-1',RoleId='role-1')");
        var afterDelete = await Get("AspNetUserRoles?$filter=UserId eq 'user-1'");

        Assert.Equal("ana@example.com", user.GetProperty("UserName").GetString());
        Assert.Equal("Admin", user.GetProperty("AspNetUserRoles")[0].GetProperty("AspNetRole").GetProperty("Name").GetString());
        // PasswordHash must be absent from the user's JSON altogether, not merely null.
        Assert.False(user.TryGetProperty("PasswordHash", out _));
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Empty(afterDelete.GetProperty("value").EnumerateArray());
    }

    [Fact]
    public async Task RefusedWritesAnswerBadRequest()
    {
        var type = await Post("TypeOfEvents", new { Name = "storm" });
        var status = await Post("Statuses", new { Name = "Busy", Color = "red" });
        var id = status.GetProperty("Id").GetInt64();
        await Post("Events", new { TypeOfEventId = type.GetProperty("Id").GetInt64(), StatusId = id, Observation = "wind" });

        // The body's Id is 1000 past the URL key, so the PUT must be refused. The delete and patch
        // use a key this test never created, and the last delete targets a status still used by
        // the event posted above. All four expect 400, and the final read shows the status kept
        // its name.
        var wrongKey = await client.PutAsJsonAsync($"Statuses({id})", new { Id = id + 1000, Name = "x" });
        var missingDelete = await client.DeleteAsync("Statuses(987654)");
        var missingPatch = await client.PatchAsJsonAsync("Statuses(987654)", new { Name = "x" });
        var referenced = await client.DeleteAsync($"Statuses({id})");

        Assert.Equal(HttpStatusCode.BadRequest, wrongKey.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, missingDelete.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, missingPatch.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, referenced.StatusCode);
        Assert.Equal("Busy", (await Get($"Statuses({id})")).GetProperty("Name").GetString());
    }
}
