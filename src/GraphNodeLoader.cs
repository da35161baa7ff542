using System.Linq;
using Doozy.Engine.UI;
using UnityEngine;

/// <summary>Loads a node of the UI graph: shows the view whose category and name are the graph's and the node's.</summary>
public static class GraphNodeLoader
{
    public static void LoadNode(string graph, string node)
    {
        var view = Object.FindObjectsOfType<UIView>().FirstOrDefault(v => v.ViewCategory == graph && v.ViewName == node);
        if (view == null)
        {
            Debug.LogErrorFormat("GraphNodeLoader: no view {0}/{1}", graph, node);
            return;
        }
        view.Show(false);
    }
}
