/*
 * Builds the provider table by reflection. Every type in this assembly that is assignable to
 * IPageProvider, except BaseProvider and the interface itself, is created with the repository and
 * keyed by its ID. A provider is also made a root page when it accepts null args.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Navigation;
using System;

namespace Client.Navigation
{
    public class NavigationMap : ProviderNavigationMap
    {
        public NavigationMap(IRepo<IPoco, Guid> repo)
        {
            #region Set Home Pages
            var priorityPageProviders = new List<IPageProvider>();
            var boundTypes = priorityPageProviders.Select(p => p.GetType()).ToList();
            
            var providerTypes = Assembly.GetAssembly(typeof(NavigationMap)).GetTypes().ToList();
            var filteredProviderTypes = providerTypes.Where(t =>
                typeof(IPageProvider).IsAssignableFrom(t) && !boundTypes.Contains(t) && t != typeof(BaseProvider) && t != typeof(IPageProvider)).ToList();

            //Create all our providers
            for (int i = 0; i < filteredProviderTypes.Count; i++)
            {
                // Each matching type needs a public constructor that takes the repository.
                var provider = (IPageProvider)Activator.CreateInstance(filteredProviderTypes[i], repo);
                if (provider.ValidateArgs(null))
                    RootPages.Add(new PageRequest(provider.ID, null));
                priorityPageProviders.Add(provider);
            }

            // If two providers share an ID, ToDictionary throws.
            Providers = priorityPageProviders.ToDictionary(pp => pp.ID);
            #endregion

            
        }
    }
}
