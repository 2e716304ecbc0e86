/*
 * Builds a mesh from a rectangle of a sprite texture with FrameSheetManager.CreateMeshFromSprite
 * and gives it a material carrying that texture. In play mode Start builds once. In the editor
 * Start only records the settings in the _check fields; Update then rebuilds whenever any setting
 * differs from that record, so the existing mesh stays until something changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectGen : MonoBehaviour
{
    public Texture2D texture;
    public Rect textureSource;
    public int textureScaling = 1;
    public float depth = 1;
    private Texture2D texture_check;
    private float depth_check;
    private Rect textureSource_Check;
    private int textureScaling_check;
    public bool CreateTopSide = true;
    public bool CreateBottomSide = true;
    public bool CreateLeftSide = true;
    public bool CreateRightSide = true;

    private bool CreateTopSide_Check;
    private bool CreateBottomSide_Check;
    private bool CreateLeftSide_Check;
    private bool CreateRightSide_Check;
    public string DeathParticleSpawn;


    // Use this for initialization
    void Start()
    {
        if (Application.isPlaying == true)
        {
            Create();
        }
        else
        {
            SetOkay();
        }
    }

    /// <summary>
    /// Records the current settings so Update can notice the next change.
    /// </summary>
    void SetOkay()
    {
        texture_check = texture;
        depth_check = depth;
        textureSource_Check = textureSource;
        textureScaling_check = textureScaling;

        CreateTopSide_Check = CreateTopSide;
        CreateBottomSide_Check = CreateBottomSide;
        CreateLeftSide_Check = CreateLeftSide;
        CreateRightSide_Check = CreateRightSide;
    }

    void Update()
    {
        if (Application.isPlaying == false)
        {
            if (texture_check != texture ||
               depth != depth_check ||
               textureSource != textureSource_Check ||
               textureScaling != textureScaling_check ||
               CreateTopSide != CreateTopSide_Check ||
               CreateBottomSide != CreateBottomSide_Check ||
               CreateLeftSide != CreateLeftSide_Check ||
               CreateRightSide != CreateRightSide_Check)
            {
                // The record is refreshed before building, so a rebuild happens once per change
                // rather than every frame.
                SetOkay();
                Create();
            }
        }
    }

    void Create()
    {
        // Without a texture there is nothing to build, and the current mesh stays.
        if (texture == null) { return; }

        // Only logs; the build continues because CreateMeshFromSprite is called on the class, not
        // on the instance.
        if (GameSystem.Instance == null)
        {
            Debug.Log("GS IS NOT WORKING");
        }

        Mesh m = FrameSheetManager.CreateMeshFromSprite(
                   texture,
                   textureSource,
                   depth,
                   textureScaling,
                   CreateTopSide,
                   CreateBottomSide,
                   CreateLeftSide,
                   CreateRightSide
               );

        MeshFilter mf = GetComponent<MeshFilter>();
        MeshRenderer mr = GetComponent<MeshRenderer>();

        if (mf == null)
        {
            mf = gameObject.AddComponent<MeshFilter>();
        }
        if (mr == null)
        {
            mr = gameObject.AddComponent<MeshRenderer>();
        }

        mf.mesh = m;

        // Copies the shared material so that setting its texture does not alter other renderers
        // using the same one, and falls back to the Standard shader when none is set; each build
        // makes a new Material.
        Material ma = mr.sharedMaterial != null ? new Material(mr.sharedMaterial) : new Material(Shader.Find("Standard"));


        ma.mainTexture = texture;
        mr.sharedMaterial = ma;
    }
}
