/*
 * Caches generated meshes in static storage so that a mesh already built for a texture region and
 * set of options can be reused. A lookup matches the texture, then the source Rect, then a variant
 * with the same side flags and texture scaling and a nearly equal depth. LookUpMesh returns null
 * on any miss, and RegisterMesh creates any missing levels and appends a variant.
 */
using System.Collections.Generic;
using UnityEngine;

public class CacheContainerFinal
{
    public float depth;
    public int textureScaling;
    public bool CreateTopSide, CreateBottomSide, CreateLeftSide, CreateRightSide;
    public Mesh mesh;
}

public class CacheContainerRectangle
{
    public List<CacheContainerFinal> finalContainer = new List<CacheContainerFinal>();
}

public class CacheContainerTexture
{
    public Texture2D myTexture;
    public Dictionary<Rect, CacheContainerRectangle> rectangleDictionary = new Dictionary<Rect, CacheContainerRectangle>();
}

public class ProceduralMeshCache
{
    /// <summary>
    /// Static, so all callers share one cache and its meshes stay referenced for as long as the
    /// list holds them.
    /// </summary>
    public static List<CacheContainerTexture> containerTexture = new List<CacheContainerTexture>();

    /// <summary>
    /// Relative test: the difference divided by the sum of magnitudes must be under 0.001. 1.0 and
    /// 1.0015 give about 0.00075 and match; 1.0 and 1.003 give about 0.0015 and do not. The a == b
    /// check covers both being zero, where the division would be 0 / 0.
    /// </summary>
    public static bool nearlyEqual(float a, float b)
    {
        float absA = Mathf.Abs(a);
        float absB = Mathf.Abs(b);
        float diff = Mathf.Abs(a - b);

        if (a == b)
        { 
            return true;
        }
        else
        {
            return diff / (absA + absB) < 0.001;
        }
    }

    static CacheContainerTexture GetTextureContainer(Texture2D tex)
    {
        // Linear search by texture reference.
        for(int i=0;i< containerTexture.Count;i++)
        {
            if (containerTexture[i].myTexture == tex)
                return containerTexture[i];
        }
        return null;
    }

    public static Mesh LookUpMesh(Texture2D texture, Rect textureSource, float d, int textureScaling, bool CreateTopSide, bool CreateBottomSide, bool CreateLeftSide, bool CreateRightSide)
    {
        CacheContainerTexture ctr = GetTextureContainer(texture);
        
        if (ctr != null)
        {
            CacheContainerRectangle ccrect = null;
            // Rect keys match only exactly equal Rect values; only depth gets a tolerance.
            if(ctr.rectangleDictionary.ContainsKey(textureSource))
            {
                ccrect = ctr.rectangleDictionary[textureSource];
                for(int i=0;i< ccrect.finalContainer.Count;i++)
                {
                    CacheContainerFinal cf = ccrect.finalContainer[i];
                    if (cf.CreateBottomSide == CreateBottomSide &&
                        cf.CreateLeftSide == CreateLeftSide &&
                        cf.CreateRightSide == CreateRightSide &&
                        cf.CreateTopSide == CreateTopSide &&
                        cf.textureScaling == textureScaling &&
                        nearlyEqual(cf.depth, d))
                    {
                        return cf.mesh;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Appends without checking for an equal variant, so registering the same options twice stores
    /// two entries and LookUpMesh returns the first.
    /// </summary>
    public static void RegisterMesh(Mesh m, Texture2D texture, Rect textureSource, float d, int textureScaling, bool CreateTopSide, bool CreateBottomSide, bool CreateLeftSide, bool CreateRightSide)
    {
        CacheContainerTexture ctr = GetTextureContainer(texture);

        if (ctr == null)
        {
            ctr = new CacheContainerTexture();
            ctr.myTexture = texture;
            Debug.Log("CACHING: Register textureContainer for " + texture.name);
            containerTexture.Add(ctr);
        }

        CacheContainerRectangle ccrect = null;
        if(ctr.rectangleDictionary.ContainsKey(textureSource))
        {
            ccrect = ctr.rectangleDictionary[textureSource];
        }
        else
        {
            Debug.Log("CACHING: Register RectangleContainer for " + textureSource);
            ccrect = new CacheContainerRectangle();
            ctr.rectangleDictionary.Add(textureSource, ccrect);
        }

        CacheContainerFinal cf = new CacheContainerFinal();
        cf.CreateBottomSide = CreateBottomSide;
        cf.CreateLeftSide = CreateLeftSide;
        cf.CreateRightSide = CreateRightSide;
        cf.CreateTopSide = CreateTopSide;
        cf.depth = d;
        cf.textureScaling = textureScaling;
        cf.mesh = m;

        ccrect.finalContainer.Add(cf);
    }
}
