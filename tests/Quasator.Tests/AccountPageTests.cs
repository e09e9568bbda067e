/*
 * Runs the login, users, roles and profile pages with bUnit against a server started by the shared
 * factory, and checks what each page renders. Most tests sign in as a fresh user, render a page,
 * drive it through clicks and form saves, and wait for the rows or messages to change. To test the
 * failure path of a delete, the row is first removed through the account API, so that the page
 * then deletes a row that no longer exists.
 */
extern alias client;
using Bunit;
using client::Quasator.Client.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http.Json;
using System.Text.Json;
using static Quasator.Tests.PageContext;

namespace Quasator.Tests;

/// <summary>
/// The login, users, roles and profile pages against the real server.
/// </summary>
public class AccountPageTests : IClassFixture<QuasatorFactory>
{
    readonly QuasatorFactory factory;

    public AccountPageTests(QuasatorFactory factory) => this.factory = factory;

    /// <summary>
    /// This makes a page context and signs it in as a new user with the given email, ready to
    /// render pages that need a login.
    /// </summary>
    async Task<PageContext> SignedIn(string email)
    {
        var context = new PageContext(factory);
        await context.SignInAsNewUser(email);
        return context;
    }

    /// <summary>
    /// Deletes the row of an account list through the API, behind the page's back, so that the
    /// page's own delete of it is refused.
    /// </summary>
    static async Task DeleteBehindThePage(PageContext context, string list, string field, string value)
    {
        var rows = await context.Http.GetFromJsonAsync<JsonElement>($"account/{list}");
        // Single requires exactly one row whose field equals the value. No match, or several
        // matches, throws and fails the test.
        var id = rows.EnumerateArray().Single(row => row.GetProperty(field).GetString() == value).GetProperty("id").GetString();
        // The API delete must succeed, or the page's later delete would not be testing a row that
        // is already gone.
        Assert.True((await context.Http.DeleteAsync($"account/{list}/{id}")).IsSuccessStatusCode);
    }

    /// <summary>
    /// Deletes a row that is already gone, then another, and sees the alert come and go.
    /// </summary>
    static void DeleteFailsThenSucceeds(PageContext context, IRenderedComponent<IComponent> page, string gone, string other)
    {
        context.Delete(page, gone);
        // The failed delete must show an alert.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".rz-alert")));
        context.Delete(page, other);
        page.WaitForAssertion(() => Assert.DoesNotContain(Rows(page), row => row.Contains(other)));
        // After the successful delete, no alert may remain, so the earlier error has been cleared.
        Assert.Empty(page.FindAll(".rz-alert"));
    }

    [Fact]
    public void LoginShowsTheErrorOfTheQueryString()
    {
        using var context = new PageContext(factory);
        // Navigating first puts the error and redirectUrl into the query string that Login reads
        // when it renders.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("login?error=Invalid%20user%20or%20password&redirectUrl=/events");

        var page = context.Render<Login>();

        Assert.Contains("Invalid user or password", page.Find(".rz-alert").TextContent);
        // The redirect target is carried into the form action, encoded: "/events" becomes
        // "%2fevents".
        Assert.Equal("account/login?redirectUrl=%2fevents", page.Find("form").GetAttribute("action"));
    }

    [Fact]
    public async Task UsersPageListsAddsEditsAndDeletes()
    {
        using var context = await SignedIn("admin@example.com");
        // The leaver is created before the page renders, so it is already in the list that the
        // page loads.
        await factory.CreateUser("leaver@example.com", "Secret1!");

        var page = context.Render<ApplicationUsers>();
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("admin@example.com")));

        Click(page, "Add");
        context.Save(("Email", "clerk@example.com"), ("Password", "Clerk1!x"), ("ConfirmPassword", "Clerk1!x"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("clerk@example.com")));

        // Clicking the first cell of the clerk's row opens that user for editing, and the save
        // then renames it to office.
        Click(page, () => Row(page, "clerk@example.com").QuerySelector("td"));
        context.Save(("Email", "office@example.com"), ("Password", "Office1!x"), ("ConfirmPassword", "Office1!x"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("office@example.com")));

        await DeleteBehindThePage(context, "users", "email", "leaver@example.com");
        DeleteFailsThenSucceeds(context, page, "leaver@example.com", "office@example.com");
    }

    [Fact]
    public async Task RolesPageAddsAndDeletes()
    {
        using var context = await SignedIn("roles@example.com");
        // The Driver role is posted before rendering, so the page's first load lists it.
        await context.Http.PostAsJsonAsync("account/roles", new { Name = "Driver" });

        var page = context.Render<ApplicationRoles>();
        Click(page, "Add");
        context.Save(("Name", "Dispatcher"));
        page.WaitForAssertion(() => Assert.Contains(Rows(page), row => row.Contains("Dispatcher")));

        await DeleteBehindThePage(context, "roles", "name", "Driver");
        DeleteFailsThenSucceeds(context, page, "Driver", "Dispatcher");
    }

    [Fact]
    public async Task ProfileChangesThePasswordOnlyWithTheOldOne()
    {
        using var context = await SignedIn("profile@example.com");

        var page = context.Render<Profile>();
        // This fills the old, new and confirm fields and submits the form, and the old password is
        // the only value that varies.
        void Change(string old)
        {
            foreach (var (name, value) in new[] { ("OldPassword", old), ("NewPassword", "Newer1!x"), ("ConfirmPassword", "Newer1!x") })
                Fill(page, name, value);
            Act(page, () => page.Find("form").Submit());
        }

        Change("Wrong1!x");
        page.WaitForAssertion(() => Assert.Contains("Incorrect password.", page.Markup));
        // The change succeeds with Secret1!, so the test depends on that being the signed-in
        // user's password.
        Change("Secret1!");
        page.WaitForAssertion(() => Assert.Contains("Your password has been changed.", page.Markup));
        Assert.DoesNotContain("Incorrect password.", page.Markup);

        // Logging out and signing in again with Newer1!x shows that the new password was stored.
        await context.Http.GetAsync("account/logout");
        await context.SignIn("profile@example.com", "Newer1!x");
    }
}
