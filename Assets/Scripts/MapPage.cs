/*
 * Groups the map node buttons shown on one map page and answers questions across them. It reports
 * whether any node lists a scene, whether any node is available, and each node's root scene name
 * in array order. An empty node array gives false, false and an empty list.
 */
using System.Collections.Generic;
using System;

public class MapPage : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private MapNodeButton[] m_nodes; // Nodes available on this page.

    public bool IsSceneOnPage(string sceneName)
    {
        return Array.Exists<MapNodeButton>(this.m_nodes,
            delegate(MapNodeButton nodeButton) { return nodeButton.IsSceneInList(sceneName); });
    }

    public bool IsPageAvailable()
    {
        return Array.Exists<MapNodeButton>(this.m_nodes,
            delegate(MapNodeButton nodeButton) { return nodeButton.IsNodeAvailable(); });
    }

    public List<string> GetRootSceneNames()
    {
        List<string> rootSceneNames = new List<string>();
        Array.ForEach<MapNodeButton>(this.m_nodes,
            delegate(MapNodeButton nodeButton) { rootSceneNames.Add(nodeButton.GetRootSceneName()); });
        return rootSceneNames;
    }
}
