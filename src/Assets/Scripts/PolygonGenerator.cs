/*
 * Builds an extruded 3D mesh from the opaque pixels of a texture. Start scans the pixels and
 * greedily merges opaque pixels that no earlier rectangle has claimed into rectangles. It calls
 * createFace for each rectangle, which appends vertices, triangles and UVs to the shared lists.
 * Start then copies the lists into the MeshFilter's mesh as two submeshes: front and back faces in
 * submesh 0, side walls in submesh 1. createFace depends on Start having set the UV units first,
 * and Update repeats the whole build every frame while the application is not playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PolygonGenerator : MonoBehaviour
{
    private Mesh mesh;
    public Texture2D createFrom;
    List<Vector3> newVertices = new List<Vector3>();
    List<Vector3> newNormals = new List<Vector3>();
    List<int> newTriangles = new List<int>();
    /// <summary>
    /// Side-wall triangle indices, which become submesh 1; newTriangles holds the front and back
    /// faces for submesh 0.
    /// </summary>
    List<int> newTrianglesSides = new List<int>();
    List<Vector2> newUV = new List<Vector2>();
    public float depth = 1;
    /// <summary>
    /// Size of one texture pixel in UV space; Start overwrites both with 1 / texture size before
    /// any face is built.
    /// </summary>
    private float tUnitX = 0.25f;
    private float tUnitY = 0.25f;

    /// <summary>
    /// Appends one box for the inclusive pixel rectangle x..endX, y..endY: 16 vertices, 16 UVs,
    /// four front/back triangles and eight side triangles, with indices offset by the vertex count
    /// before the call. Example: x=2, y=3, endX=4, endY=3 gives width 3, height 1 and corners from
    /// (2,3) to (5,4).
    /// </summary>
    void createFace(int x, int y, int endX, int endY)
    {
        float Z = 5;

        int width = endX - x + 1;
        int height = endY - y + 1;
        int nv = newVertices.Count;
        // Front face
        newVertices.Add(new Vector3(x, y, Z));
        newVertices.Add(new Vector3(x + width, y, Z));
        newVertices.Add(new Vector3(x + width, y + height, Z));
        newVertices.Add(new Vector3(x, y + height, Z));

        // The same four corners moved back by depth along Z; these are vertices 4-7 of the box.
        newVertices.Add(new Vector3(x, y, Z + depth));
        newVertices.Add(new Vector3(x + width, y, Z + depth));
        newVertices.Add(new Vector3(x + width, y + height, Z + depth));
        newVertices.Add(new Vector3(x, y + height, Z + depth));


        //Bottom
        newVertices.Add(new Vector3(x, y, Z));
        newVertices.Add(new Vector3(x + width, y, Z));
        newVertices.Add(new Vector3(x + width, y + height, Z));
        newVertices.Add(new Vector3(x, y + height, Z));

        newVertices.Add(new Vector3(x, y, Z + depth));
        newVertices.Add(new Vector3(x + width, y, Z + depth));
        newVertices.Add(new Vector3(x + width, y + height, Z + depth));
        newVertices.Add(new Vector3(x, y + height, Z + depth));

        //FRONT SIDE
        newTriangles.Add(3 + nv);
        newTriangles.Add(2 + nv);
        newTriangles.Add(1 + nv);
        newTriangles.Add(3 + nv);
        newTriangles.Add(1 + nv);
        newTriangles.Add(0 + nv);

        //BACK SIDE
        newTriangles.Add(6 + nv);
        newTriangles.Add(7 + nv);
        newTriangles.Add(5 + nv);

        newTriangles.Add(7 + nv);
        newTriangles.Add(4 + nv);
        newTriangles.Add(5 + nv);

        // Moves the offset to the second copy of the eight corners (vertices 8-15), so the side
        // walls share no vertices with the front and back faces and RecalculateNormals does not
        // average their normals together.
        nv += 8;




        //BORDER
        newTrianglesSides.Add(2 + nv);
        newTrianglesSides.Add(6 + nv);
        newTrianglesSides.Add(1 + nv);

        newTrianglesSides.Add(6 + nv);
        newTrianglesSides.Add(5 + nv);
        newTrianglesSides.Add(1 + nv);

        // Two triangles per wall: 2,6,1 and 6,5,1 close the x + width wall, 7,3,0 and 0,4,7 the x
        // wall, 7,6,3 and 2,3,6 the y + height wall, and 4,5,1 with 1,0,4 the y wall.
        newTrianglesSides.Add(7 + nv);
        newTrianglesSides.Add(3 + nv);
        newTrianglesSides.Add(0 + nv);


        newTrianglesSides.Add(0 + nv);
        newTrianglesSides.Add(4 + nv);
        newTrianglesSides.Add(7 + nv);

        newTrianglesSides.Add(7 + nv);
        newTrianglesSides.Add(6 + nv);
        newTrianglesSides.Add(3 + nv);

        newTrianglesSides.Add(2 + nv);
        newTrianglesSides.Add(3 + nv);
        newTrianglesSides.Add(6 + nv);

        newTrianglesSides.Add(4 + nv);
        newTrianglesSides.Add(5 + nv);
        newTrianglesSides.Add(1 + nv);

        newTrianglesSides.Add(1 + nv);
        newTrianglesSides.Add(0 + nv);
        newTrianglesSides.Add(4 + nv);

        //FRONT SIDE
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        // UVs map the pixel range into 0..1: with a 16-pixel-wide texture, x=2 and width 3 give u
        // from 0.125 to 0.3125. The same four UVs repeat for each group of four vertices, so all
        // 16 get one.
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y + tUnitY * height));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * height));

        //BACK SIDE
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y + tUnitY * height));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * height));

        //BOTTOM SIDE
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y + tUnitY * height));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * height));

        //TOP SIDE
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + width * tUnitX, tUnitY * y + tUnitY * height));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * height));
    }


    /*

    0-----1
    |     |
    |     |
    3-----2

    4-----5
    |     |
    |     |
    7-----6


    */

    void Start()
    {
        // Empties the lists first so that repeated calls from Update rebuild the mesh rather than
        // accumulating boxes.
        mesh = GetComponent<MeshFilter>().mesh;
        newVertices.Clear();
        newTriangles.Clear();
        newTrianglesSides.Clear();
        newUV.Clear();
        int count = createFrom.width * createFrom.height;

        // GetPixels32 lists rows from the bottom up, so pixel (x, y) sits at y * width + x, the
        // index used throughout.
        Color32[] allPixels = createFrom.GetPixels32(0);
        bool[] visitedPixel = new bool[count];
        for (int i = 0; i < count; i++)
        {
            visitedPixel[i] = false;
        }
        tUnitX = 1.0f / createFrom.width;
        tUnitY = 1.0f / createFrom.height;

        //Iterate through whole texture
        for(int x = 0; x < createFrom.width; x++ )
        {
            for (int y = 0; y < createFrom.height; y++)
            {
                int idx = y * createFrom.width + x;
                Color32 tmp = allPixels[idx];
                // A rectangle starts only at a pixel with nonzero alpha that no earlier rectangle
                // has claimed.
                if (tmp.a != 0 && !visitedPixel[idx])
                {
                    int sourceX = x;
                    int sourceY = y;
                    visitedPixel[idx] = true;
                    // specIdx points at the pixel right of sourceX; the loop extends the run while
                    // that pixel is in the row, opaque and unvisited, marking each as taken.
                    int specIdx = y * createFrom.width + sourceX + 1;

                    //Iterate X Axis Pixels
                    while (sourceX + 1 < createFrom.width && allPixels[specIdx].a != 0 && !visitedPixel[specIdx])
                    {
                        sourceX++;
                        visitedPixel[specIdx] = true;
                        specIdx = y * createFrom.width + sourceX + 1;
                    }

                    //Iterate Y Axis Pixels
                    specIdx = (sourceY + 1) * createFrom.width + x;
                    // Grows upward one row at a time, adding a row only if every pixel from x to
                    // sourceX qualifies. Example: a 3x2 opaque block at the origin reaches
                    // sourceX=2, then takes row 1, giving createFace(0, 0, 2, 1).
                    while (sourceY + 1 < createFrom.height && allPixels[specIdx].a != 0 && !visitedPixel[specIdx])
                    {
                        bool fullRow = true;
                        for (int scanning_x = x; scanning_x <= sourceX; scanning_x++)
                        {
                            specIdx = (sourceY + 1) * createFrom.width + scanning_x;
                            if (allPixels[specIdx].a == 0 || visitedPixel[specIdx])
                            {
                                fullRow = false;
                            }
                        }
                        // Pixels are marked only after the whole row passes, so a rejected row
                        // stays free for later rectangles.
                        if (fullRow)
                        {
                            for (int scanning_x = x; scanning_x <= sourceX; scanning_x++)
                            {
                                int found_idx = (sourceY + 1) * createFrom.width + scanning_x;
                                visitedPixel[found_idx] = true;
                            }
                            sourceY++;
                            specIdx = (sourceY + 1) * createFrom.width + x;
                        }
                        else
                        {
                            break;
                        }
                    }

                    createFace(x, y,sourceX,sourceY);
                }
            }
        }

        // Clearing first lets the new vertex array be shorter than the old one without old
        // triangles indexing past its end.
        mesh.Clear();

        // The mesh can be splited into submeshes, which is useful if you want to have different material properties for different parts of the mesh.
        mesh.subMeshCount = 2;
        // Vertices are assigned before SetTriangles, which checks indices against them; the uv
        // count then matches at 16 per box.
        mesh.vertices = newVertices.ToArray();
        mesh.SetTriangles(newTriangles.ToArray(), 0);
        mesh.SetTriangles(newTrianglesSides.ToArray(), 1);
        mesh.uv = newUV.ToArray();
        mesh.RecalculateNormals();
    }

    void Update()
    {
        // Outside play mode, each Update rebuilds the mesh, picking up changes to createFrom or
        // depth.
        if (!Application.isPlaying)
        {
            Start();
        }
    }
}
