/*
 * Declares injected properties for JS interop, navigation, the Radzen dialog, tooltip,
 * context-menu and notification services, and SecurityService. The class derives from no base type
 * and holds no render logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Quasator.Client.Shared
{
    public class LoginLayout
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
    }
}
