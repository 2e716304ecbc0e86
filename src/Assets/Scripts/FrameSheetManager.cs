/*
 * Loads sprite-sheet definitions from XML resources into named sheets and turns rectangles of a
 * texture into extruded 3D meshes. loadCharacterDef reads each character's bitmap, scaling and
 * thickness settings. It then builds one mesh per frame through createMesh and attaches fixpoints
 * and animations to the sheet. createMesh merges opaque pixels into rectangles and hands each one
 * to createFace, which appends a box's vertices, triangles and UVs to static buffers shared by
 * every call. Those buffers and objectScaling must be set by the caller first, so meshes are built
 * one at a time; CreateMeshFromSprite puts a cache in front of the same path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class FrameSheetManager
{
    /// <summary>
    /// Sheets keyed by character name; the first definition of a name is kept and later ones are
    /// skipped while loading.
    /// </summary>
    private Dictionary<string, FrameSheet> sheetDictionary = new Dictionary<string, FrameSheet>();

    //procedural mesh generation
    private static List<Vector3> newVertices = new List<Vector3>();
    private static List<Vector3> newNormals = new List<Vector3>();
    /// <summary>
    /// Front and back quads go to submesh 0 through newTriangles; side walls go to
    /// newTrianglesSides and become submesh 1 only when at least one side was created.
    /// </summary>
    private static List<int> newTriangles = new List<int>();
    private static List<int> newTrianglesSides = new List<int>();
    /// <summary>
    /// Holds one UV per vertex in newVertices, 16 per face, so both lists always have matching
    /// counts.
    /// </summary>
    private static List<Vector2> newUV = new List<Vector2>();
    /// <summary>
    /// Size of one texel in UV units; createMesh overwrites both values from the texture size
    /// before any face is built, so a 64-pixel-wide texture gives 1/64.
    /// </summary>
    private static float tUnitX = 0.250f;
    private static float tUnitY = 0.250f;
    /// <summary>
    /// World units per texture pixel, set to 1/textureScaling by each caller before createMesh;
    /// with scaling 2 each pixel is 0.5 units, so a frame keeps its unscaled size.
    /// </summary>
    private static float objectScaling = 1.0f;
    private static ProceduralMeshCache MeshCache;

    /// <summary>
    /// Returns null for an unknown name instead of throwing.
    /// </summary>
    public FrameSheet getFrameSheet(string name)
    {
        if (sheetDictionary.ContainsKey(name))
            return sheetDictionary[name];
        return null;
    }

    /// <summary>
    /// Returns null when the sheet is unknown; lookup of the frame inside a found sheet is left to
    /// FrameSheet.GetFrame.
    /// </summary>
    public MeshFrame GetFrameMesh(string sheetName, string frameName)
    {
        FrameSheet sheet = getFrameSheet(sheetName);
        if (sheet != null)
            return sheetDictionary[sheetName].GetFrame(frameName);
        else
            return null;
    }

    /// <summary>
    /// Loads a fixed list of resource files in order; because duplicate sheet names are skipped, a
    /// name in an earlier file shadows the same name in a later one.
    /// </summary>
    public void loadDatabase()
    {
        Debug.Log("loading SpriteSheet Database ...");

        loadCharacterDef("xml/test");
        loadCharacterDef("xml/cubold_base_1");
        loadCharacterDef("xml/cubold_clothes");
        loadCharacterDef("xml/cubold_hair");

        loadCharacterDef("xml/skippy_base_1");
        loadCharacterDef("xml/skippy_base_pump");
        loadCharacterDef("xml/skippy_head_1");
        loadCharacterDef("xml/skippy_feet_1");
        loadCharacterDef("xml/skippy_hand_1");

        loadCharacterDef("xml/cubold_weapons_1");

        loadCharacterDef("xml/skippy_base_shroom");

        loadCharacterDef("xml/knight");
        loadCharacterDef("xml/shroom_1");
        loadCharacterDef("xml/zombie_1");
        loadCharacterDef("xml/zombieplant");
        loadCharacterDef("xml/gargoyle_1");

        Debug.Log("Finished!");
    }


    /// <summary>
    /// Children of each character element are read in document order, and texture, scaling and
    /// thickness keep their latest values, so a bitmap, textureScaling or thickness element only
    /// affects frames that come after it; a frame before any bitmap gets no mesh.
    /// </summary>
    public void loadCharacterDef(string file)
    {
        TextAsset xmlData = (TextAsset)Resources.Load(file, typeof(TextAsset));
        // A missing resource leaves xmlDoc null, which skips all parsing and logs that the xml
        // does not exist.
        XmlDocument xmlDoc = xmlData != null ? new XmlDocument() : null; // xmlDoc is the new xml document.
        xmlDoc?.LoadXml(xmlData.text); // load the file.

        if (xmlDoc != null)
        {
            // Walks the top-level siblings so that an XML declaration or comment before the
            // characters element is passed over.
            XmlNode node = xmlDoc.FirstChild; // Get the first child of the xml document
            while (node != null)
            {
                if (node.Name == "characters")
                {
                    for (int j = 0; j < node.ChildNodes.Count; ++j)
                    {
                        XmlNode char_node = node.ChildNodes[j];

                        string characterName = ((XmlElement)char_node).GetAttribute("name");
                        

                        Texture2D texture = null;

                        // Defaults used when the element is absent; they are reset for each
                        // character.
                        int scaling = 1;
                        int thickness = 1;

                        List<string> fixpointNames = new List<string>();
                        List<IntVector2> fixpoints = new List<IntVector2>();

                        FrameSheet frameSheet = null;

                        // A duplicate name is reported and its whole element skipped, keeping the
                        // earlier sheet.
                        if (sheetDictionary.ContainsKey(characterName))
                        {
                            Debug.Log("Error: Framesheet '" + characterName + "' already defined!");
                            continue;
                        }

                        frameSheet = new FrameSheet();
                        // The sheet is registered before its children are read, so it exists even
                        // if none of its frames produces a mesh.
                        sheetDictionary[characterName] = frameSheet;

                        for (int i = 0; i < char_node.ChildNodes.Count; ++i)
                        {

                            XmlNode child = char_node.ChildNodes[i];
                            if (child.Name == "bitmap")
                            {
                                // Each bitmap replaces the texture for the frames that follow it;
                                // a failed load leaves texture null, and those frames fail.
                                texture = Resources.Load("textures/" + child.InnerText) as Texture2D;
                                if (!texture)
                                    Debug.Log("Error loading texture '" + child.InnerText + "'!");
                            }


                            if (child.Name == "textureScaling")
                            {
                                // int.TryParse writes 0 when the text does not parse, so a
                                // malformed value sets scaling to 0 rather than keeping 1.
                                int.TryParse(child.InnerText, out scaling);
                            }

                            if (child.Name == "thickness")
                            {
                                int.TryParse(child.InnerText, out thickness);
                            }


                            if (child.Name == "frame")
                            {
                                string frameName = ((XmlElement)child).GetAttribute("name");
                                int[] locations = new int[4];
                                // The fixpoint lists are shared by all frames of the character and
                                // emptied here, so fixpoints never carry over from one frame to
                                // the next.
                                fixpointNames.Clear();
                                fixpoints.Clear();

                                for (int j2 = 0; j2 < child.ChildNodes.Count; ++j2)
                                {
                                    XmlNode child_frame = child.ChildNodes[j2];
                                    if (child_frame.Name == "rect")
                                    {
                                        // The rect text is read as the corner values x1,y1,x2,y2
                                        // in unscaled pixels, with y counted from the top; missing
                                        // or unparseable entries stay 0, and values past the
                                        // fourth are ignored.
                                        string[] r = child_frame.InnerText.Split(',');
                                        for (int k2 = 0; k2 < r.Length && k2 < 4; ++k2)
                                            int.TryParse(r[k2], out locations[k2]);
                                    }
                                    else if (child_frame.Name == "fixpoint")
                                    {
                                        string[] r = child_frame.InnerText.Split(',');
                                        // Only entries with exactly two comma-separated parts are
                                        // kept, and each name is added together with its point, so
                                        // the two lists stay index-aligned.
                                        if (r.Length == 2)
                                        {
                                            fixpointNames.Add(((XmlElement)child_frame).GetAttribute("name"));
                                            int x, y;
                                            int.TryParse(r[0], out x);
                                            int.TryParse(r[1], out y);
                                            fixpoints.Add(new IntVector2(x, y));
                                        }
                                    }

                                }

                                // objectScaling must be set before createMesh because createFace
                                // reads it for every vertex; the rect is multiplied by scaling to
                                // address the scaled texture, so scaling 2 and rect 0,0,16,16
                                // reads pixels 0..32 at 0.5 units each, keeping the mesh 16 units
                                // wide.
                                objectScaling = 1f/scaling;
                                Mesh mesh = texture ? createMesh(texture, locations[0]*scaling, locations[1]*scaling, locations[2]*scaling, locations[3]*scaling, thickness, true, true, true, true) : null;
                                if (mesh)
                                {
                                    
                                    MeshFrame frame = frameSheet.AddFrame(frameName, mesh, texture);
                                    if(frame != null)
                                    {
                                        int fcounter = 0;
                                        foreach (string fixpName in fixpointNames)
                                        {
                                            // Fixpoints are attached only when AddFrame returns a
                                            // frame, and they are paired with fixpointNames by
                                            // position.
                                            frame.AddFixpoint(fixpName, new IntVector2(fixpoints[fcounter].x, fixpoints[fcounter].y));
                                            ++fcounter;
                                        }
                                    }
                                }
                                else
                                    Debug.Log("Error creating mesh!");
                            }//frame

                            // Collects the id attribute of each add child in order; an animation
                            // is created only if it has at least one, and the ids are not checked
                            // against the sheet's frames here.
                            if (child.Name == "animation")
                            {
                                string animationName = ((XmlElement)child).GetAttribute("name");
                                List<string> frames = new List<string>();
                                for(int ic2=0; ic2<child.ChildNodes.Count; ++ic2) 
                                {
                                    XmlNode child_anim = child.ChildNodes[ic2];
                                    if(child_anim.Name == "add")
                                    {
                                        frames.Add(((XmlElement)child_anim).GetAttribute("id"));
                                        
                                    }
                                }//for
                                if(frames.Count > 0)
                                {
                                    FrameAnimation anim = frameSheet.createAnimation(animationName);
                                    foreach (var frame in frames)
                                    {
                                        anim.addFrame(frame);
                                    }
                                }

                            }
                        }//child_node
                        
                    }//for
                }
                node = node.NextSibling;
            }//end while
        }
        else
            Debug.Log("xml does not exist!");
    }

    /// <summary>
    /// Returns a cached mesh when one was registered for the same texture, rectangle, depth,
    /// scaling and side flags; otherwise it builds and registers a new one. A null texture yields
    /// null.
    /// </summary>
    public static Mesh CreateMeshFromSprite(Texture2D texture, Rect textureSource, float d, int textureScaling, bool CreateTopSide, bool CreateBottomSide, bool CreateLeftSide, bool CreateRightSide)
    {
        if (texture == null)
            return null;

        Mesh m = ProceduralMeshCache.LookUpMesh(texture, textureSource, d, textureScaling, CreateTopSide, CreateBottomSide, CreateLeftSide, CreateRightSide);
        if (m != null)
            return m;

        // textureSource is x, y, width, height in unscaled pixels and becomes corner coordinates,
        // so x 4 with width 8 gives startX 4 and endX 12; these are then multiplied by
        // textureScaling like the rect in loadCharacterDef.
        int startX = (int)textureSource.x;
        int startY = (int)textureSource.y;
        int endX = startX + (int)textureSource.width;
        int endY = startY + (int)textureSource.height;
        objectScaling = 1.0f / textureScaling;

        Mesh mesh = createMesh(texture, startX * textureScaling, startY * textureScaling, endX * textureScaling, endY * textureScaling, d, CreateTopSide, CreateBottomSide, CreateLeftSide, CreateRightSide);
        if (mesh != null)
        {
            ProceduralMeshCache.RegisterMesh(mesh, texture, textureSource, d, textureScaling, CreateTopSide, CreateBottomSide, CreateLeftSide, CreateRightSide);
        }
        return mesh;
    }

    /// <summary>
    /// Builds a mesh from the texture pixels in [x1,x2) by [y1,y2). Pixels with alpha zero are
    /// dropped, and the rest are merged greedily into rectangles, each extruded by createFace into
    /// a box of depth de. The shared static buffers are reset first, so this must not overlap with
    /// another build.
    /// </summary>
    private static Mesh createMesh(Texture2D createFrom, int x1, int y1, int x2, int y2, float de, bool CreateTopSide, bool CreateBottomSide, bool CreateLeftSide, bool CreateRightSide)
    {
        // Converts the top-down rect rows into the bottom-up rows that GetPixels32 uses; with
        // height 64 and rows 0..16 from the top, y1 becomes 48 and y2 becomes 64.
        int y1_top = createFrom.height - y1;
        int y2_top = createFrom.height - y2;
        y1 = y2_top;
        y2 = y1_top;


        Mesh mesh = new Mesh();
        newVertices.Clear();
        newTriangles.Clear();
        newTrianglesSides.Clear();
        newUV.Clear();


        //find pixels
        int texture_size = createFrom.width * createFrom.height;
        // Region width and height; sizeX/2 is later used to shift vertices so the mesh is centered
        // on x=0.
        int sizeX = x2 - x1;
        int sizeY = y2 - y1;
        Color32[] colorArr = createFrom.GetPixels32(0); //GetPixel(mip-map level)
        // Marks pixels already placed in a rectangle so that none is covered twice; it spans the
        // whole texture so absolute pixel indices can be used directly.
        bool[] visitFlag = new bool[texture_size];
        for (int i = 0; i < texture_size; ++i)
            visitFlag[i] = false;

        // tUnitX and tUnitY convert absolute texture pixel coordinates to UVs in createFace.
        tUnitX = (1f / createFrom.width);
        tUnitY = (1f / createFrom.height);

        //for each pixel search corresponding faces
        //faces are done by running to the right and finding all pixels until already visited or cancelled
        //then going down if all of the pixels are filled and create a rectangle -> face
        //----------------------------------------------------------------------------------

        int index = y1 * createFrom.width + x1;
        // Scans the region column by column. At each opaque unvisited pixel it extends the run
        // right along that row, then grows the rectangle row by row while the whole span of the
        // next row is opaque and unvisited, so rectangles are solid and never overlap.
        for (int i_x = 0; i_x < sizeX; ++i_x)
        {
            for (int i_y = 0; i_y < sizeY; ++i_y)
            {
                int pix_index = index + i_y * createFrom.width + i_x;
                Color32 c = colorArr[pix_index];
                if (c.a != 0 && !visitFlag[pix_index])
                {
                    int tmpX = i_x;
                    int tmpY = i_y;
                    visitFlag[pix_index] = true;

                    int run = index + i_y * createFrom.width + tmpX + 1;
                    ///move RIGHT
                    while (tmpX + 1 < sizeX && colorArr[run].a != 0 && !visitFlag[run])
                    {
                        tmpX++;
                        visitFlag[run] = true;
                        run = index + i_y * createFrom.width + tmpX + 1;
                    }
                    ///move DOWN
                    run = index + (tmpY + 1) * createFrom.width + tmpX;
                    // Each step tests the pixel at tmpX in the next row as a quick reject, then
                    // the whole span from i_x to tmpX; only a fully free row is marked and
                    // absorbed, otherwise growth stops.
                    while (tmpY + 1 < sizeY && colorArr[run].a != 0 && !visitFlag[run])
                    {
                        //test if the whole line is filled and visited on run
                        bool allPossible = true;
                        for (int i = i_x; i <= tmpX; ++i)
                        {
                            run = index + (tmpY + 1) * createFrom.width + i;
                            if (colorArr[run].a == 0 || visitFlag[run])
                                allPossible = false;
                        }
                        if (allPossible)
                        {
                            for (int i = i_x; i <= tmpX; ++i)
                            {
                                int pindex = index + (tmpY + 1) * createFrom.width + i;
                                visitFlag[pindex] = true;
                            }
                        }
                        else
                            break; //made it to much
                        tmpY++;
                        run = index + (tmpY + 1) * createFrom.width + i_x;
                        // Growth also ends when the next row would fall outside the pixel array.
                        if (run >= colorArr.Length)
                            break;
                    }
                    // Passes inclusive end coordinates, so a lone pixel gives x equal to endX and
                    // a 1 by 1 face; x1 and y1 let createFace turn region-local positions into
                    // texture UVs.
                    createFace(i_x, i_y, tmpX, tmpY, x1, y1, sizeX / 2, de, CreateTopSide, CreateBottomSide, CreateLeftSide, CreateRightSide);
                }
            }
        }


        // Vertices are assigned before the triangles that index them; submesh 1 exists only when
        // side triangles were produced, so sides can get their own material.
        mesh.Clear();
        mesh.vertices = newVertices.ToArray();
        mesh.SetTriangles(newTriangles.ToArray(), 0);
        if (newTrianglesSides.Count > 0)
        {
            mesh.subMeshCount = 2;
            mesh.SetTriangles(newTrianglesSides.ToArray(), 1);
        }

        mesh.uv = newUV.ToArray();
        // Normals come from the triangles; because the front, back and side walls use separate
        // vertex copies, the normals of front faces are not averaged with those of the sides.
        mesh.RecalculateNormals();

        return mesh;
    }

    /// <summary>
    /// Appends one box for the region-local rectangle from (x,y) to (endX,endY) inclusive. It adds
    /// 16 vertices: 0–3 front and 4–7 back for the main triangles, and a second copy 8–15 used only
    /// by the requested side walls, plus 16 matching UVs.
    /// </summary>
    private static void createFace(int x, int y, int endX, int endY, int shiftX, int shiftY, float modelShiftX, float depth, bool CreateTopSide, bool CreateBottomSide, bool CreateLeftSide, bool CreateRightSide)
    {
        // Front plane at -depth/2 and back plane at +depth/2, both scaled, so the slab is centered
        // on z=0; depth 1 at scaling 1 gives z -0.5 and 0.5.
        float de = depth * -0.5f * objectScaling;

        // Adds one because the end coordinates are inclusive: x 3 to endX 5 is 3 pixels wide.
        float sizeX = endX - x + 1f;
        float sizeY = endY - y + 1f;

        float modSizeX = sizeX * objectScaling;
        float modSizeY = sizeY * objectScaling;

        //create quad
        int indexstart = newVertices.Count;

        // x is shifted by half the region width to center the mesh horizontally; y is not shifted,
        // so the mesh starts at y=0 and grows upward.
        float mainX = (x - modelShiftX) * objectScaling;
        float mainY = y * objectScaling;
        newVertices.Add(new Vector3(mainX, mainY, de));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY, de));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY + modSizeY, de));
        newVertices.Add(new Vector3(mainX, mainY + modSizeY, de));

        newVertices.Add(new Vector3(mainX, mainY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY + modSizeY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX, mainY + modSizeY, de + depth * objectScaling));

        newVertices.Add(new Vector3(mainX, mainY, de));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY, de));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY + modSizeY, de));
        newVertices.Add(new Vector3(mainX, mainY + modSizeY, de));
        newVertices.Add(new Vector3(mainX, mainY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX + modSizeX, mainY + modSizeY, de + depth * objectScaling));
        newVertices.Add(new Vector3(mainX, mainY + modSizeY, de + depth * objectScaling));


        // Two triangles for the front quad and two for the back, with opposite winding so that
        // each faces outward.
        newTriangles.Add(3 + indexstart);
        newTriangles.Add(2 + indexstart);
        newTriangles.Add(1 + indexstart);
        newTriangles.Add(3 + indexstart);
        newTriangles.Add(1 + indexstart);
        newTriangles.Add(0 + indexstart);

        newTriangles.Add(6 + indexstart);
        newTriangles.Add(7 + indexstart);
        newTriangles.Add(5 + indexstart);
        newTriangles.Add(7 + indexstart);
        newTriangles.Add(4 + indexstart);
        newTriangles.Add(5 + indexstart);

        // Side triangles index the second copy of the eight corners.
        indexstart += 8;


        //WARNING: front faces need the right orientation (CW) up front, while boxes need counter clockwise

        if (CreateRightSide)
        {
            // The right wall uses corners 1, 2, 5 and 6 at x = mainX + modSizeX; the left, top and
            // bottom walls below follow the same pattern at x = mainX, the upper edge and y =
            // mainY.
            newTrianglesSides.Add(2 + indexstart); //right
            newTrianglesSides.Add(6 + indexstart);
            newTrianglesSides.Add(1 + indexstart);
            newTrianglesSides.Add(6 + indexstart);
            newTrianglesSides.Add(5 + indexstart);
            newTrianglesSides.Add(1 + indexstart);
        }
        if (CreateLeftSide)
        {
            newTrianglesSides.Add(7 + indexstart); //left
            newTrianglesSides.Add(3 + indexstart);
            newTrianglesSides.Add(0 + indexstart);
            newTrianglesSides.Add(0 + indexstart);
            newTrianglesSides.Add(4 + indexstart);
            newTrianglesSides.Add(7 + indexstart);
        }

        if (CreateTopSide)
        {
            newTrianglesSides.Add(7 + indexstart); //top
            newTrianglesSides.Add(6 + indexstart);
            newTrianglesSides.Add(3 + indexstart);
            newTrianglesSides.Add(2 + indexstart);
            newTrianglesSides.Add(3 + indexstart);
            newTrianglesSides.Add(6 + indexstart);
        }
        if (CreateBottomSide)
        {
            newTrianglesSides.Add(1 + indexstart); //bottom
            newTrianglesSides.Add(5 + indexstart);
            newTrianglesSides.Add(4 + indexstart);
            newTrianglesSides.Add(4 + indexstart);
            newTrianglesSides.Add(0 + indexstart);
            newTrianglesSides.Add(1 + indexstart);
        }

        //uv
        x += shiftX;
        // Adding the region origin (x1 and the flipped y1) makes the UVs address absolute texture
        // pixels; local x 2 in a region starting at 8 of a 64-wide texture gives u from 10/64 to
        // (10+sizeX)/64.
        y += shiftY;
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y + tUnitY * sizeY));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * sizeY));

        //for the other sides too
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        // Each of the four UV blocks repeats the same rectangle, one block per group of four
        // vertices, so the side vertices reuse the front face's texture coordinates.
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y + tUnitY * sizeY));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * sizeY));

        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y + tUnitY * sizeY));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * sizeY));

        newUV.Add(new Vector2(tUnitX * x, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y));
        newUV.Add(new Vector2(tUnitX * x + sizeX * tUnitX, tUnitY * y + tUnitY * sizeY));
        newUV.Add(new Vector2(tUnitX * x, tUnitY * y + tUnitY * sizeY));
    }
}
