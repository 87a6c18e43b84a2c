/*
 * Holds the hotspot items passed to the AR UI's DataBind.
 */
using System.Collections.Generic;
using Client.Data;

public class ARUIData
{
    public List<ARHotspotItem> arHotspotItems;
}
