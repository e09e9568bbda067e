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
        IWebElement Shown(string css) => wait.Until(_ => browser.FindElements(By.CssSelector(css)).FirstOrDefault(element => element.Displayed));

        browser.Navigate().GoToUrl(new Uri(factory.ClientOptions.BaseAddress, "login"));
        Shown("input[name=Username]").SendKeys("layout@example.com");
        Shown("input[name=Password]").SendKeys("Secret1!");
        Shown("button[type=submit]").Click();
        wait.Until(_ => Shown(".rz-profile-menu").Text.Contains("layout@example.com"));

        Shown(".rz-profile-menu").Click();
        wait.Until(_ => browser.FindElements(By.CssSelector(".rz-navigation-menu .rz-navigation-item-link")).FirstOrDefault(item => item.Displayed && item.Text.EndsWith("Logout"))).Click();
        wait.Until(_ => new Uri(browser.Url).AbsolutePath == "/login");
        Assert.DoesNotContain(browser.Manage().Cookies.AllCookies, cookie => cookie.Name == ".AspNetCore.Identity.Application");
    }
}
