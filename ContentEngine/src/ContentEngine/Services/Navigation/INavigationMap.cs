using System;
using System.Collections.Generic;

namespace ContentEngine.Services.Navigation
{
    /// <summary>
    /// Turns page requests into pages; RootPages are the pages reachable from nowhere else.
    /// </summary>
    public interface INavigationMap
    {
        List<PageRequest> RootPages { get; }
        NavigationPage Get(PageRequest request);
        List<NavigationPage> Get(IList<PageRequest> requests);
        Type GetPageArgsType(string pageType);
    }
}
