// Stand-in for the 3D display (a renderer, not rebuilt): keeps the set of nodes shown.
using System.Collections.Generic;
using UnityEngine;

public class Disp3D : MonoBehaviour
{
    public readonly HashSet<DataNode> Shown = new HashSet<DataNode>();

    public void ShowData(List<DataNode> pNodes)
    {
        Shown.UnionWith(pNodes);
    }

    public void ShowData(DataNode pNode, bool pFirst, bool pSecond)
    {
        Shown.Add(pNode);
    }

    public void HideData(List<DataNode> pNodes)
    {
        Shown.ExceptWith(pNodes);
    }

    public void HideData(DataNode pNode, bool pFirst)
    {
        Shown.Remove(pNode);
    }
}
