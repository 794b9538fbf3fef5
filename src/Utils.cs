/*
 * Static helpers: one copies a transform's direct children into an array, the other applies a
 * player controller ID to every ShowControllerGlyph under a root.
 */
using Rewired;
using UnityEngine;

public class Utils
{
    public static Transform[] GetTopLevelChildren(Transform Parent)
    {
        Transform[] Children = new Transform[Parent.childCount];

        for (int i = 0; i < Parent.childCount; i++)
        {
            Children[i] = Parent.GetChild(i);
        }
        
        return Children;
    }

    public static void SetControllerGlyphPlayerControllerID(GameObject root, int playerControllerID)
    {
        // Passing true also reaches inactive objects, so their glyphs are correct when they are
        // later enabled.
        ShowControllerGlyph[] comps = root.transform.GetComponentsInChildren<ShowControllerGlyph>(true);
        foreach (ShowControllerGlyph comp in comps)
        {
            comp.SetPlayerControllerID(playerControllerID);
        }
    }
}
