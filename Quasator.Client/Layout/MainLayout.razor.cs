/*
 * Renders the main application shell: Radzen popup hosts, then a grid layout with a header, a body
 * showing the routed page and a collapsible navigation sidebar. BuildRenderTree chooses between
 * the full shell, when running in a browser, and a static loading placeholder otherwise.
 * RenderLayoutContent assembles the shell and delegates to RenderHeader, RenderHeaderActions,
 * RenderBody and RenderSidebar. The sidebarExpanded flag is the one piece of state they share: the
 * header's toggle flips it, and both body and sidebar read it on each render. The profile menu's
 * visibility and user name come from SecurityService, and its Logout item is the only one
 * ProfileMenuClick acts on.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Quasator.Client.Layout
{
    public class MainLayout : LayoutComponentBase
    {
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

        [Inject]
        protected SecurityService Security { get; set; }

        [Inject]
        private CookieThemeService CookieThemeService { get; set; }

        /// <summary>
        /// Starts expanded; RadzenBody and RadzenSidebar both receive this value as Expanded, so
        /// keeping it in one field keeps the two in step.
        /// </summary>
        bool sidebarExpanded = true;

        /// <summary>
        /// Only flips the flag; the callback is created with this component as receiver, so Blazor
        /// re-renders it after the click and the new value reaches both body and sidebar.
        /// </summary>
        private void SidebarToggleClick()
        {
            sidebarExpanded = !sidebarExpanded;
        }

        /// <summary>
        /// Items with a Path navigate on their own; only the item whose Value is the string
        /// "Logout" triggers Security.Logout, and every other click falls through with no effect
        /// here.
        /// </summary>
        protected void ProfileMenuClick(RadzenProfileMenuItem args)
        {
            if (args.Value == "Logout")
            {
                Security.Logout();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // RadzenComponents hosts the dialog, notification, tooltip and context-menu popups and
            // is emitted in both branches below.
            builder.OpenComponent<RadzenComponents>(0);
            builder.CloseComponent();

            // OperatingSystem.IsBrowser is true only when running on WebAssembly in a browser;
            // anywhere else, such as when rendered on a server, the interactive shell is skipped
            // in favour of the placeholder.
            if (OperatingSystem.IsBrowser())
            {
                builder.OpenComponent<RadzenLayout>(1);
                // Grid areas put the sidebar in the left column spanning both rows, with the
                // header above the body in the right column; this, not the order of the children,
                // fixes where each part appears.
                builder.AddComponentParameter(2, "style", "grid-template-areas: 'rz-sidebar rz-header' 'rz-sidebar rz-body';");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderLayoutContent);
                builder.CloseComponent();
                // Returning here keeps the loading placeholder out of the interactive render.
                return;
            }

            // Static markup with a spinner, shown until the browser-side app renders; sequence 125
            // sits above every number used in the shell branch.
            builder.AddMarkupContent(125, "<div id=\"app\"><div style=\"position:absolute; top:30vh; width:100%; text-align:center\"><h1>Quasatorlo!</h1>\r\n            <div style=\"display:flex; gap:10px; justify-content:center; align-items:center\"><div class=\"spinner-border\" role=\"status\"></div>\r\n                La aplicacion esta cargando...\r\n            </div></div></div>");
        }

        /// <summary>
        /// Builds the three grid children; their sequence numbers 4, 58 and 70 leave room for the
        /// numbers used inside RenderHeader, RenderBody and RenderSidebar so no two frames share
        /// one.
        /// </summary>
        private void RenderLayoutContent(RenderTreeBuilder layout)
        {
            layout.OpenComponent<RadzenHeader>(4);
            layout.AddAttribute(5, "ChildContent", (RenderFragment)RenderHeader);
            layout.CloseComponent();
            layout.AddMarkupContent(57, "\r\n    ");

            layout.OpenComponent<RadzenBody>(58);
            // Body and sidebar both bind Expanded to the same field, so the body's layout follows
            // the sidebar's state.
            layout.AddComponentParameter(59, "Expanded", sidebarExpanded);
            layout.AddAttribute(60, "ChildContent", (RenderFragment)RenderBody);
            layout.CloseComponent();
            layout.AddMarkupContent(69, "\r\n    ");

            layout.OpenComponent<RadzenSidebar>(70);
            layout.AddComponentParameter(71, "Expanded", sidebarExpanded);
            // z-index 2 keeps the sidebar stacked above content it overlaps.
            layout.AddComponentParameter(72, "style", "z-index: 2");
            layout.AddAttribute(73, "ChildContent", (RenderFragment)RenderSidebar);
            layout.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder header)
        {
            header.OpenComponent<RadzenRow>(6);
            header.AddComponentParameter(7, "JustifyContent", JustifyContent.Start);
            header.AddComponentParameter(8, "AlignItems", AlignItems.Center);
            header.AddComponentParameter(9, "Gap", "0");
            header.AddAttribute(10, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(11);
                // Columns of 5 and 7 fill the 12-unit row: the toggle sits on the left and the
                // actions stack on the right.
                row.AddComponentParameter(12, "Size", (int?)5);
                row.AddAttribute(13, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenSidebarToggle>(14);
                    // Creating the callback with this as receiver is what triggers a re-render of
                    // the layout after SidebarToggleClick runs.
                    column.AddComponentParameter(15, "Click", EventCallback.Factory.Create<EventArgs>(this, SidebarToggleClick));
                    column.CloseComponent();
                }));
                row.CloseComponent();
                row.AddMarkupContent(16, "\r\n            ");

                row.OpenComponent<RadzenColumn>(17);
                row.AddComponentParameter(18, "Size", (int?)7);
                row.AddAttribute(19, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenStack>(20);
                    column.AddComponentParameter(21, "AlignItems", AlignItems.Center);
                    column.AddComponentParameter(22, "Orientation", Orientation.Horizontal);
                    column.AddComponentParameter(23, "JustifyContent", JustifyContent.End);
                    column.AddComponentParameter(24, "Gap", "0.5rem");
                    column.AddComponentParameter(25, "class", "rz-px-2");
                    column.AddAttribute(26, "ChildContent", (RenderFragment)RenderHeaderActions);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            header.CloseComponent();
        }

        private void RenderHeaderActions(RenderTreeBuilder stack)
        {
            stack.OpenComponent<RadzenAppearanceToggle>(27);
            stack.CloseComponent();
            stack.AddMarkupContent(28, "\r\n                    ");

            // The menu's items link to profile, user and role pages; its Template renders the
            // trigger that shows the user's name and avatar.
            stack.OpenComponent<RadzenProfileMenu>(29);
            // IsAuthenticated is evaluated on each render, so the menu appears or disappears only
            // when the layout next renders.
            stack.AddComponentParameter(30, "Visible", Security.IsAuthenticated());
            // The clicked item is passed to ProfileMenuClick, which inspects its Value.
            stack.AddComponentParameter(31, "Click", EventCallback.Factory.Create<RadzenProfileMenuItem>(this, ProfileMenuClick));
            stack.AddAttribute(32, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<RadzenProfileMenuItem>(33);
                menu.AddComponentParameter(34, "Path", "profile");
                menu.AddComponentParameter(35, "Icon", "settings");
                menu.AddComponentParameter(36, "Text", "Profile");
                menu.CloseComponent();
                menu.AddMarkupContent(37, "\r\n                            ");

                menu.OpenComponent<RadzenProfileMenuItem>(38);
                menu.AddComponentParameter(39, "Path", "application-users");
                menu.AddComponentParameter(40, "Icon", "person");
                menu.AddComponentParameter(41, "Text", "Users");
                menu.CloseComponent();
                menu.AddMarkupContent(42, "\r\n                            ");

                menu.OpenComponent<RadzenProfileMenuItem>(43);
                menu.AddComponentParameter(44, "Path", "application-roles");
                menu.AddComponentParameter(45, "Icon", "security");
                menu.AddComponentParameter(46, "Text", "Roles");
                menu.CloseComponent();
                menu.AddMarkupContent(47, "\r\n                            ");

                // This item has a Value but no Path, so selecting it is handled only by
                // ProfileMenuClick.
                menu.OpenComponent<RadzenProfileMenuItem>(48);
                menu.AddComponentParameter(49, "Text", "Logout");
                menu.AddComponentParameter(50, "Value", "Logout");
                menu.AddComponentParameter(51, "Icon", "power_settings_new");
                menu.CloseComponent();
            }));
            stack.AddAttribute(52, "Template", (RenderFragment)(template =>
            {
                // The null-conditional access renders nothing while no user is loaded instead of
                // throwing.
                template.AddContent(53, Security.User?.Name);
                template.AddMarkupContent(54, "\r\n                            ");
                template.OpenComponent<RadzenGravatar>(55);
                // The user's Name is passed as the Gravatar Email, so the avatar only matches an
                // account when the name is an email address.
                template.AddComponentParameter(56, "Email", Security.User?.Name);
                template.CloseComponent();
            }));
            stack.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder body)
        {
            body.OpenComponent<RadzenRow>(61);
            body.AddComponentParameter(62, "class", "rz-mx-auto rz-px-4 rz-pt-2 rz-pt-md-4 rz-pt-lg-6 rz-pt-xl-12 rz-pb-2 rz-pb-lg-12");
            body.AddComponentParameter(63, "Style", "max-width: 1440px;");
            body.AddAttribute(64, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(65);
                row.AddComponentParameter(66, "Size", (int?)12);
                row.AddAttribute(67, "ChildContent", (RenderFragment)(column =>
                {
                    // Body is the routed page content, placed in a single full-width column capped
                    // at 1440px.
                    column.AddContent(68, Body);
                }));
                row.CloseComponent();
            }));
            body.CloseComponent();
        }

        private void RenderSidebar(RenderTreeBuilder sidebar)
        {
            // The top stack shows the app name above the menu, with a bottom border separating it
            // from the panel items.
            sidebar.OpenComponent<RadzenStack>(74);
            sidebar.AddComponentParameter(75, "AlignItems", AlignItems.Center);
            sidebar.AddComponentParameter(76, "class", "rz-py-4 rz-py-lg-6");
            sidebar.AddComponentParameter(77, "Style", "padding: var(--rz-panel-menu-item-padding); border-bottom: var(--rz-panel-menu-item-border);");
            sidebar.AddAttribute(78, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenText>(79);
                stack.AddComponentParameter(80, "Text", "quasator");
                stack.AddComponentParameter(81, "TextStyle", TextStyle.Subtitle1);
                stack.AddComponentParameter(82, "class", "rz-mb-0");
                stack.AddComponentParameter(83, "style", "color: var(--rz-sidebar-color);");
                stack.CloseComponent();
            }));
            sidebar.CloseComponent();
            sidebar.AddMarkupContent(84, "\r\n        ");

            // Navigation menu: Home at the root path, a Config group and Events.
            sidebar.OpenComponent<RadzenPanelMenu>(85);
            sidebar.AddAttribute(86, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<RadzenPanelMenuItem>(87);
                menu.AddComponentParameter(88, "Text", "Home");
                menu.AddComponentParameter(89, "Path", "/");
                menu.CloseComponent();
                menu.AddMarkupContent(90, "\r\n            ");

                menu.OpenComponent<RadzenPanelMenuItem>(91);
                menu.AddComponentParameter(92, "Text", "Config");
                // Config has child items, so it acts as an expandable group holding the two
                // configuration pages beneath it.
                menu.AddComponentParameter(93, "Path", "");
                menu.AddAttribute(94, "ChildContent", (RenderFragment)(config =>
                {
                    config.OpenComponent<RadzenPanelMenuItem>(95);
                    config.AddComponentParameter(96, "Text", "Event's Type");
                    config.AddComponentParameter(97, "Path", "type-of-events");
                    config.CloseComponent();
                    config.AddMarkupContent(98, "\r\n                ");

                    config.OpenComponent<RadzenPanelMenuItem>(99);
                    config.AddComponentParameter(100, "Text", "Political Entities");
                    config.AddComponentParameter(101, "Path", "poli-divs");
                    config.CloseComponent();
                }));
                menu.CloseComponent();
                menu.AddMarkupContent(102, "\r\n            ");

                menu.OpenComponent<RadzenPanelMenuItem>(103);
                menu.AddComponentParameter(104, "Text", "Events");
                menu.AddComponentParameter(105, "Path", "events");
                menu.CloseComponent();
            }));
            sidebar.CloseComponent();
            sidebar.AddMarkupContent(106, "\r\n        ");

            sidebar.OpenComponent<RadzenStack>(107);
            sidebar.AddComponentParameter(108, "AlignItems", AlignItems.Center);
            sidebar.AddComponentParameter(109, "Gap", "0");
            sidebar.AddComponentParameter(110, "class", "rz-py-4 rz-py-lg-6");
            sidebar.AddComponentParameter(111, "Style", "padding: var(--rz-panel-menu-item-padding);");
            sidebar.AddAttribute(112, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<RadzenText>(113);
                footer.AddComponentParameter(114, "Text", "quasator v1.0.0");
                footer.AddComponentParameter(115, "TextStyle", TextStyle.Caption);
                footer.AddComponentParameter(116, "TagName", TagName.P);
                footer.AddComponentParameter(117, "TextAlign", TextAlign.Center);
                footer.CloseComponent();
                footer.AddMarkupContent(118, "\r\n            ");

                footer.OpenComponent<RadzenText>(119);
                footer.AddComponentParameter(120, "Text", "Copyright Ⓒ 2024");
                footer.AddComponentParameter(121, "TextStyle", TextStyle.Caption);
                footer.AddComponentParameter(122, "class", "rz-mb-0");
                footer.AddComponentParameter(123, "TagName", TagName.P);
                footer.AddComponentParameter(124, "TextAlign", TextAlign.Center);
                footer.CloseComponent();
            }));
            sidebar.CloseComponent();
        }
    }
}
