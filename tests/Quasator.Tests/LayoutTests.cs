using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;

namespace Quasator.Tests;

/// <summary>
/// MainLayout builds itself only in the browser, so it is tried in Debian's Chromium against the
/// real server on a free port of this machine.
/// </summary>
public class LayoutTests
{
    [Fact]
    public async Task LayoutShowsTheSignedInUserAndItsLogoutEndsTheSession()
    {
        using var factory = new QuasatorFactory();
        factory.UseKestrel(0);
        factory.StartServer();
        await factory.CreateUser("layout@example.com", "Secret1!");
        var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
        options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
            "--disable-background-networking", "--disable-component-update", "--disable-sync");
        using var browser = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin/chromedriver"), options);
        var wait = new WebDriverWait(browser, TimeSpan.FromSeconds(60));
        // The app re-renders while it loads, which can replace an element between find and read.
        wait.IgnoreExceptionTypes(typeof(StaleElementReferenceException));
        IWebElement Shown(string css, string text = "") =>
            wait.Until(_ => browser.FindElements(By.CssSelector(css)).FirstOrDefault(element => element.Displayed && element.Text.Contains(text)));

        browser.Navigate().GoToUrl(new Uri(factory.ClientOptions.BaseAddress, "login"));
        Shown("input[name=Username]").SendKeys("layout@example.com");
        Shown("input[name=Password]").SendKeys("Secret1!");
        Shown("button[type=submit]").Click();
        Shown(".rz-profile-menu", "layout@example.com").Click();
        Shown(".rz-navigation-menu .rz-navigation-item-link", "Logout").Click();
        wait.Until(_ => new Uri(browser.Url).AbsolutePath == "/login");
        Assert.DoesNotContain(browser.Manage().Cookies.AllCookies, cookie => cookie.Name == ".AspNetCore.Identity.Application");
    }
}
