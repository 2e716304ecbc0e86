/*
 * Pairs one frame's mesh and texture with named integer points looked up by string.
 */
using System.Collections.Generic;
using UnityEngine;



public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int X, int Y)
    {
        x = X;
        y = Y;
    }

    int sqrMagnitude
    {
        get
        {
            return x * x + y * y;
        }
    }
}

public class MeshFrame
{
    
    Mesh mesh;
    Texture2D tex;
    Dictionary<string, IntVector2> fixpointDictionary = new Dictionary<string, IntVector2>();
    public MeshFrame(Mesh m, Texture2D t)
    {
        mesh = m;
        tex = t;

    }

    /// <summary>
    /// An unknown name yields (0, 0), so a missing point cannot be told apart from one stored at
    /// the origin.
    /// </summary>
    public IntVector2 GetFixpoint( string name )
    {
        if (fixpointDictionary.ContainsKey(name))
        {
            return fixpointDictionary[name];
        }

        return new IntVector2(0, 0);
    }

    public void AddFixpoint(string name, IntVector2 pos)
    {
        // The indexer overwrites, so adding an existing name replaces its point.
        fixpointDictionary[name] = pos;
    }

    public Mesh getMesh()
    {
        return mesh;
    }

    public Texture2D getTexture()
    {
        return tex;
    }
}
