/*
 * Renders the sign-in page frame: Radzen popup hosts, then a full-screen layout with a cover
 * background image, a centred card and a caption below it. BuildRenderTree builds the outer layout
 * and hands the body to RenderBody. RenderBody builds the stack and hands the card interior to
 * RenderCard. RenderCard places a decorative greeting column beside a column holding the routed
 * page's Body. Sequence numbers run on across the three methods so each frame position stays
 * unique, which Blazor's diff relies on when re-rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;

namespace Quasator.Client.Layout
{
    public class LoginLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dialog, notification, tooltip and context-menu components are empty hosts where
            // the matching Radzen services display their popups, so pages using this layout need
            // them rendered for those services to show anything.
            builder.OpenComponent<RadzenDialog>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            builder.OpenComponent<RadzenNotification>(2);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<RadzenTooltip>(4);
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n");
            builder.OpenComponent<RadzenContextMenu>(6);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n\r\n");

            builder.OpenComponent<RadzenLayout>(8);
            // background-size: cover scales the login image to fill the whole layout, cropping it
            // rather than tiling it.
            builder.AddComponentParameter(9, "style", "background: url('images/login.jpg'); background-size: cover;");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<RadzenBody>(11);
                layout.AddAttribute(12, "ChildContent", (RenderFragment)RenderBody);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder body)
        {
            body.OpenComponent<RadzenStack>(13);
            // With height: 100% the stack fills the body, so JustifyContent.Center can centre the
            // card within the full body height instead of leaving it at the top.
            body.AddComponentParameter(14, "JustifyContent", JustifyContent.Center);
            body.AddComponentParameter(15, "Class", "rz-mx-auto rz-p-4");
            body.AddComponentParameter(16, "Style", "max-width: 1440px; height: 100%;");
            body.AddAttribute(17, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenCard>(18);
                stack.AddComponentParameter(19, "class", "rz-shadow-3 rz-border-radius-4");
                stack.AddComponentParameter(20, "style", "padding: 0; overflow: hidden; background-color: var(--rz-base-background-color);");
                stack.AddAttribute(21, "ChildContent", (RenderFragment)RenderCard);
                stack.CloseComponent();
                // Sequence 48 continues after the 22–47 used inside RenderCard, keeping every
                // frame number in this tree distinct.
                stack.AddMarkupContent(48, "\r\n            ");

                stack.OpenComponent<RadzenText>(49);
                stack.AddComponentParameter(50, "Text", "Quasator.Server v1.0.0, Copyright Ⓒ 2024");
                stack.AddComponentParameter(51, "TextStyle", TextStyle.Caption);
                stack.AddComponentParameter(52, "TextAlign", TextAlign.Center);
                stack.AddComponentParameter(53, "Style", "width: 100%; margin-top: 20px");
                stack.AddComponentParameter(54, "TagName", TagName.P);
                stack.CloseComponent();
            }));
            body.CloseComponent();
        }

        private void RenderCard(RenderTreeBuilder card)
        {
            // Gap 0 lets the coloured greeting column meet the form column edge to edge inside the
            // card.
            card.OpenComponent<RadzenRow>(22);
            card.AddComponentParameter(23, "Gap", "0");
            card.AddAttribute(24, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(25);
                // Size 12 with SizeSM 6: below the small breakpoint each column takes the full row
                // and they stack, and from that breakpoint up each takes 6 of 12 units so they sit
                // side by side.
                row.AddComponentParameter(26, "Size", (int?)12);
                row.AddComponentParameter(27, "SizeSM", (int?)6);
                row.AddComponentParameter(28, "Class", "rz-background-color-primary rz-p-12");
                row.AddComponentParameter(29, "style", "background-image: radial-gradient(circle at 4rem 4rem, var(--rz-primary) 0%, var(--rz-primary-darker) 80%); position: relative;");
                row.AddAttribute(30, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(31);
                    column.AddComponentParameter(32, "Text", "Welcome!");
                    column.AddComponentParameter(33, "TextStyle", TextStyle.H2);
                    // rz-display-none with rz-display-sm-block hides the heading on narrow screens
                    // and shows it from the small breakpoint up, the same point at which the
                    // columns sit side by side.
                    column.AddComponentParameter(34, "class", "rz-mt-4 rz-mt-md-12 rz-pt-0 rz-pt-md-12 rz-mb-6 rz-color-on-primary rz-display-none rz-display-sm-block");
                    column.CloseComponent();
                    column.AddMarkupContent(35, "\r\n                        ");

                    column.OpenComponent<RadzenText>(36);
                    column.AddComponentParameter(37, "TextStyle", TextStyle.Body1);
                    column.AddComponentParameter(38, "class", "rz-mb-12 rz-pb-0 rz-pb-md-12 rz-color-on-primary rz-display-none rz-display-sm-block");
                    column.AddAttribute(39, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(40, "\r\n                            Report Incident App\r\n                        ");
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
                row.AddMarkupContent(41, "\r\n                    ");

                row.OpenComponent<RadzenColumn>(42);
                row.AddComponentParameter(43, "Size", (int?)12);
                row.AddComponentParameter(44, "SizeSM", (int?)6);
                row.AddComponentParameter(45, "class", "rz-p-12");
                row.AddAttribute(46, "ChildContent", (RenderFragment)(column =>
                {
                    // Body is the routed page content, so the sign-in page itself appears in this
                    // right-hand column.
                    column.AddContent(47, Body);
                }));
                row.CloseComponent();
            }));
            card.CloseComponent();
        }
    }
}
