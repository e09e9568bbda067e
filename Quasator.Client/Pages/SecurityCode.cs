/*
 * Shows a code-verification page: the email from the query string goes into a message, and a
 * six-box code input sits inside a plain HTML form that posts to account/verifysecuritycode.
 * OnInitializedAsync builds the message before the first render, BuildRenderTree captures the
 * input into sc, and OnAfterRenderAsync then moves focus to it. Each change of the code runs
 * VerifySecurityCode, which submits the form through the browser once six characters are present,
 * so checking the code happens at the post target and not in this component.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Pages;

[Layout(typeof(Quasator.Client.Layout.LoginLayout))]
[Route("/securitycode")]
public class SecurityCode : ComponentBase
{
	/// <summary>
	/// Built once in OnInitializedAsync and read on every render; when the query has no email, Get
	/// returns null and string.Format leaves an empty gap in the sentence.
	/// </summary>
	string message;

	/// <summary>
	/// Filled by the reference capture while rendering, so it is null until the first render
	/// finishes; only OnAfterRenderAsync reads it.
	/// </summary>
	RadzenSecurityCode sc;

    [Inject]
    protected IJSRuntime JSRuntime { get; set; }

    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    protected DialogService DialogService { get; set; }

    [Inject]
    protected TooltipService TooltipService { get; set; }

    [Inject]
    protected ContextMenuService ContextMenuService { get; set; }

    [Inject]
    protected NotificationService NotificationService { get; set; }

    async Task VerifySecurityCode(string code)
    {
        // LINQ Count gives the number of characters: "12345" counts 5 and nothing happens, while
        // "123456" counts 6 and the form is submitted.
        if (code.Count() == 6)
        {
            // Runs a native submit of the first form in the document, so the browser posts the
            // field named code and navigates to the response; this relies on the code form being
            // the first form on the page.
            await JSRuntime.InvokeVoidAsync("eval", "document.forms[0].submit()");
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var uri = new Uri(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).ToString());
        // ParseQueryString also decodes the values, so a query of ?email=x%2By yields x+y.
        var q = System.Web.HttpUtility.ParseQueryString(uri.Query);
        message = string.Format("We sent a verification code to {0}. Enter the code from the email below.",
          q.Get("email"));
    }

    [Inject]
    protected SecurityService Security { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // The input only exists in the DOM after the first render, which is why focusing waits
            // for firstRender.
            await sc.FocusAsync();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, "Verify it is you");
        }));
        builder.CloseComponent();

        builder.OpenComponent<RadzenText>(4);
        builder.AddComponentParameter(5, "Text", "Verify it is you");
        builder.AddComponentParameter(6, "TextStyle", TextStyle.H5);
        builder.AddComponentParameter(7, "class", "mb-4");
        builder.AddComponentParameter(8, "TagName", TagName.P);
        builder.CloseComponent();

        builder.OpenComponent<RadzenRow>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<RadzenColumn>(12);
            row.AddComponentParameter(13, "SizeMD", (int?)12);
            row.AddAttribute(14, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenTemplateForm<string>>(15);
                // Action and Method turn this into an ordinary HTML form post, which is what the
                // script submit in VerifySecurityCode triggers.
                column.AddComponentParameter(16, "Action", "account/verifysecuritycode");
                column.AddComponentParameter(17, "Data", "code");
                column.AddComponentParameter(18, "Method", "post");
                column.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenText>(20);
                    form.AddComponentParameter(21, "Text", message);
                    form.AddComponentParameter(22, "TextStyle", TextStyle.Body2);
                    form.AddComponentParameter(23, "TagName", TagName.P);
                    form.CloseComponent();

                    form.OpenComponent<RadzenSecurityCode>(25);
                    form.AddComponentParameter(26, "Count", 6);
                    // This name becomes the key of the posted value.
                    form.AddComponentParameter(27, "Name", "code");
                    form.AddComponentParameter(28, "Change", EventCallback.Factory.Create<string>(this, VerifySecurityCode));
                    form.AddComponentReferenceCapture(29, value => sc = (RadzenSecurityCode)value);
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
