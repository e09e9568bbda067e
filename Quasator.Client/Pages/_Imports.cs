/*
 * An empty component whose only content is the MainLayout layout attribute.
 */
using Microsoft.AspNetCore.Components;

namespace Quasator.Client.Pages;

[Layout(typeof(Quasator.Client.Layout.MainLayout))]
public class _Imports : ComponentBase
{
}
