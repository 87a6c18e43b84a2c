/*
 * Maps a PageContent's runtime type to the PageController subclass that handles it. On the first
 * call it scans PageController's assembly, creates an instance of each subclass and records the
 * content type that instance reports. Later calls only read that table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ContentEngine.Services.Navigation;
using ContentEngine.App;
using System;
using ContentEngine.Core.Interfaces;

public static class PageContentExtensions
{
    private static Dictionary<Type, Type> _controllerTypes;

    public static Type GetPageControllerType(this PageContent c)
    {
        if (_controllerTypes == null)
        {
            _controllerTypes = new Dictionary<Type, Type>();

            var controllerTypes = typeof(PageController).Assembly.GetTypes().Where(t => typeof(PageController).IsAssignableFrom(t) && t != typeof(PageController)).ToList();

            for (var i = 0; i < controllerTypes.Count; i++)
            {
                // Instances are created only to ask for their content type, which needs a
                // parameterless constructor.
                var controller = (PageController)Activator.CreateInstance(controllerTypes[i]);
                var ctrlContentType = controller.ContentType();

                if (ctrlContentType != null)
                {
                    // The first controller found for a content type keeps it; later ones are
                    // logged as errors and ignored.
                    if (!_controllerTypes.ContainsKey(ctrlContentType))
                    {
                        _controllerTypes[ctrlContentType] = controllerTypes[i];
                    }
                    else
                    {
                        Debug.LogError("PageController type " + controllerTypes[i].Name + " is set to use the PageContent type " + ctrlContentType.Name + ", which is also used by controller " + _controllerTypes[ctrlContentType].Name + ". Controllers must use a unique page content type.");
                    }
                }
            }
        }

        // Lookup uses the exact runtime type, so a subclass of a registered content type finds no
        // controller.
        if (_controllerTypes.ContainsKey(c.GetType()))
        {
            return _controllerTypes[c.GetType()];
        }

        Debug.LogWarning("Could not find a PageController type to handle content type " + c.GetType().Name);
        return null;
    }
}
