/*
 * Finds a navigation page's siblings as the downstream pages of the page its upstream context
 * resolves to, or as a list holding only the page when nothing resolves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ContentEngine;
using ContentEngine.App;
using Nav = ContentEngine.Services.Navigation;

public static class NavigationMapExtensions
{
    public static List<Nav.NavigationPage> GetSiblingPages(this Nav.NavigationPage page, Nav.INavigationMap map)
    {
        var from = map.Get(page.Context.UpstreamPages);

        if (from != null)
        {
            return map.Get(from.Context.DownstreamPages);
        }

        return new List<Nav.NavigationPage>() { page };
    }
}
