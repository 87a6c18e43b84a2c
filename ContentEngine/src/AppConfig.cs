/*
 * Concrete app configuration, serialized by Json.NET, adding nothing to AppConfigBase.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject]
public class AppConfig : AppConfigBase
{
    public AppConfig()
    {
    }
}
