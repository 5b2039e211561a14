/*
 * Builds a ribbon mesh, on a new GameObject tagged "Skidmark", that follows a parent transform.
 * Each sample adds a pair of vertices on either side of the parent's horizontal direction of
 * motion, with matching colours, UVs and two triangles. Update takes samples, spaced by the
 * roughness counter, and uploads the lists into the mesh. Below 242 vertices it uses exactly-sized
 * arrays from static pools; from 242 on it uses fixed static arrays, so StaticInit must have run
 * first. PrepareFinish starts fading the colours of new samples, Finish stops sampling, and
 * assigning Dead destroys the GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skidmark
{
    /// <summary>
    /// Added to the world Y of every vertex.
    /// </summary>
    public float YBias = 0.05f;
    
    /// <summary>
    /// All four lists grow at the front (AddFirst), so index 0 always holds the newest sample.
    /// </summary>
    private LinkedList<Vector3> verts = new LinkedList<Vector3>();
    private LinkedList<Vector2> uvs = new LinkedList<Vector2>();
    private LinkedList<int> tris = new LinkedList<int>();
    private LinkedList<Color> cols = new LinkedList<Color>();
    private float width;
    private float decay;
    private Color thinColor = Color.white;
    private Material material;
    //rough around the edge
    private int rough;
    private int maxRough;
    //Soft source edge
    private bool softSource;
    public float LifeTime;
    public float LastUpdatedTime;
    private Transform par;
    private GameObject trail;
    private MeshFilter filter;
    private MeshRenderer render;
    private Mesh mesh;
    private Vector3 LastParentPosition;
    private bool finishedPrepare;
    private bool finished;
    private bool dead;
    
    
    /// <summary>
    /// Number of pool slots. Slot s holds 2(s + 1) vertices and 6s indices, for example slot 3
    /// holds 8 vertices and 18 indices, which is three quads.
    /// </summary>
    private const int cacheSize = 120;
    private static List<Vector3[]> vertexArrayPool;
    private static List<Color[]> colorArrayPool;
    private static List<int[]> triangleArrayPool;
    private static List<Vector2[]> uvArrayPool;
    private static Color[] cachedColors;
    private static int[] cachedIndices;
    private static Vector2[] cachedUVs;
    private static Vector3[] cachedVertices;

    public Skidmark(Transform parent, Material material, float decayTime, int roughness, bool softSourceEdges, float wid)
    {
        softSource = softSourceEdges;
        maxRough = roughness;
        rough = 0;
        decay = decayTime;
        par = parent;
        width = wid;
        this.material = material;
        trail = new GameObject("Skidmark");
        // Unity throws on assigning a tag that is not defined in the project's tag list.
        trail.tag = "Skidmark";
        filter = trail.AddComponent(typeof(MeshFilter)) as MeshFilter;
        render = trail.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        mesh = new Mesh();
        // Marks the mesh as one that is rewritten often, because Update replaces its arrays on
        // every sample.
        mesh.MarkDynamic();
        render.material = this.material;
        filter.mesh = mesh;

        LastUpdatedTime = Time.fixedTime;
        LifeTime = 0;
        // Seeds the direction used by the first sample; if the parent has not moved since
        // construction, that first pair collapses onto the parent position.
        LastParentPosition = par.position;
    }

    /// <summary>
    /// Repeated calls return early once the pools exist, so every emitter can call this from Start.
    /// </summary>
    public static void StaticInit()
    {
        if (Skidmark.vertexArrayPool != null)
        {
            return;
        }
        Skidmark.vertexArrayPool = new List<Vector3[]>();
        for (int i = 0; i < cacheSize; i++)
        {
            Skidmark.vertexArrayPool.Add(new Vector3[(i + 1) * 2]);
        }
        Skidmark.colorArrayPool = new List<Color[]>();
        for (int j = 0; j < cacheSize; j++)
        {
            Skidmark.colorArrayPool.Add(new Color[(j + 1) * 2]);
        }
        Skidmark.triangleArrayPool = new List<int[]>();
        for (int k = 0; k < cacheSize; k++)
        {
            Skidmark.triangleArrayPool.Add(new int[k * 6]);
        }
        Skidmark.uvArrayPool = new List<Vector2[]>();
        for (int l = 0; l < cacheSize; l++)
        {
            Skidmark.uvArrayPool.Add(new Vector2[(l + 1) * 2]);
        }
        // 242 vertices is 121 pairs. The 720 cached indices are 120 quads × 6, and the highest
        // index used is 238 + 3 = 241.
        int fragMaxVerts = 242;
        Skidmark.cachedIndices = new int[720];
        for (int m = 0; m < cacheSize; m++)
        {
            int firstVertex = m * 2;
            Skidmark.cachedIndices[m * 6] = firstVertex;
            Skidmark.cachedIndices[m * 6 + 1] = firstVertex + 1;
            Skidmark.cachedIndices[m * 6 + 2] = firstVertex + 2;
            Skidmark.cachedIndices[m * 6 + 3] = firstVertex;
            Skidmark.cachedIndices[m * 6 + 4] = firstVertex + 2;
            Skidmark.cachedIndices[m * 6 + 5] = firstVertex + 3;
        }
        // Colours stay white, so once a ribbon reaches the cached arrays its fade from
        // PrepareFinish is no longer shown.
        Skidmark.cachedColors = new Color[fragMaxVerts];
        for (int n = 0; n < fragMaxVerts; n++)
        {
            Skidmark.cachedColors[n] = Color.white;
        }
        Skidmark.cachedUVs = new Vector2[fragMaxVerts];
        Skidmark.cachedVertices = new Vector3[fragMaxVerts];
    }

    public bool Dead
    {
        get
        {
            return this.dead;
        }
        // The assigned value is ignored: any assignment marks the skidmark dead and destroys its
        // GameObject.
        internal set
        {
            this.dead = true;
            UnityEngine.Object.Destroy(this.trail);
        }
    }
    public void PrepareFinish()
    {
        finishedPrepare = true;
        // Restarts the fade from full alpha; each later sample lowers alpha by 0.025, so about 40
        // samples reach 0.
        thinColor = Color.white;
    }
    public void Finish()
    {
        finished = true;
    }
    public bool Finished
    {
        get
        {
            return finished;
        }
    }
    public void Update()
    {
        LifeTime += Time.deltaTime;
        if (finished == false)
        {
            if (rough > 0)
                rough--;
            else
            {
                // The emitter compares this timestamp with Time.fixedTime; once sampling stops,
                // the gap grows until the emitter kills the trail.
                LastUpdatedTime = Time.fixedTime;
                rough = maxRough;
                // oddPair flips with each pair (count 0 false, 2 true, 4 false). This swaps which side
                // each vertex lands on and alternates the V coordinate between 0 and 1.
                bool oddPair = !(verts.Count % 4 == 0);
                Vector3 parPos = (par.position);
                Vector3 dirVec = (parPos - LastParentPosition).normalized;
                // Crossing with world up gives the horizontal side vector; if the parent did not
                // move, dirVec is zero and both vertices land at the same point. With width 0.3,
                // each vertex sits 0.15 to one side.
                Vector3 offsetVec = Vector3.Cross(dirVec, Vector3.up).normalized;
                verts.AddFirst(parPos + (oddPair ? -1 : 1) * offsetVec * width * 0.5f + new Vector3(0, YBias, 0));
                verts.AddFirst(parPos + (oddPair ? 1 : -1) * offsetVec * width * 0.5f + new Vector3(0, YBias, 0));
                LastParentPosition = parPos;
                int fragMaxVerts = 242;
                if (verts.Count < fragMaxVerts)
                {
                    Color col = Color.white;
                    if (finishedPrepare)
                    {
                        thinColor = new Color(1, 1, 1, thinColor.a - 0.025f);
                        col = thinColor;
                    }
                    // The first pair gets Color.clear, so the ribbon's starting edge is
                    // transparent.
                    if (cols.Count >= 2)
                    {
                        cols.AddFirst(col);
                        cols.AddFirst(col);
                    }
                    else
                    {
                        cols.AddFirst(Color.clear);
                        cols.AddFirst(Color.clear);
                    }
                    if (oddPair == false)
                    {
                        uvs.AddFirst(new Vector2(1, 0));
                        uvs.AddFirst(new Vector2(0, 0));
                    }
                    else
                    {
                        uvs.AddFirst(new Vector2(0, 1));
                        uvs.AddFirst(new Vector2(1, 1));
                    }

                    // Each new quad indexes the last four list positions while earlier quads keep
                    // their indices, so the quads cover 0-3, 2-5, 4-7, and so on, which is every
                    // adjacent pair of pairs even though vertices are prepended.
                    if (verts.Count >= 4)
                    {
                        int vertexCount = this.verts.Count;
                        this.tris.AddFirst(vertexCount - 4);
                        this.tris.AddFirst(vertexCount - 3);
                        this.tris.AddFirst(vertexCount - 2);
                        this.tris.AddFirst(vertexCount - 4);
                        this.tris.AddFirst(vertexCount - 2);
                        this.tris.AddFirst(vertexCount - 1);
                        // For example, vertexCount 10 gives slot 4, with 10-entry vertex, colour
                        // and UV arrays and 24 indices, which matches the 4 quads in tris. The
                        // exact size matters because the mesh takes each whole array.
                        int poolSlot = vertexCount / 2 - 1;
                        Vector3[] vertexArray = vertexArrayPool[poolSlot];
                        Vector2[] uvArray = uvArrayPool[poolSlot];
                        int[] triangleArray = triangleArrayPool[poolSlot];
                        Color[] colorArray = colorArrayPool[poolSlot];
                        verts.CopyTo(vertexArray, 0);
                        uvs.CopyTo(uvArray, 0);
                        tris.CopyTo(triangleArray, 0);
                        cols.CopyTo(colorArray, 0);
                        // Clearing first keeps the previous triangle list from being checked
                        // against a vertex array of a different length.
                        mesh.Clear();
                        mesh.vertices = vertexArray;
                        mesh.triangles = triangleArray;
                        mesh.uv = uvArray;
                        mesh.colors = colorArray;
                    }
                }
                else
                {
                    if (oddPair == false)
                    {
                        uvs.AddFirst(new Vector2(1, 0));
                        uvs.AddFirst(new Vector2(0, 0));
                    }
                    else
                    {
                        uvs.AddFirst(new Vector2(0, 1));
                        uvs.AddFirst(new Vector2(1, 1));
                    }
                    // Copies only the newest 242 vertices and UVs, overwriting the shared static
                    // arrays used by every ribbon that has reached this size.
                    int vertexIndex = 0;
                    LinkedListNode<Vector3> vertexNode = this.verts.First;
                    do
                    {
                        Skidmark.cachedVertices[vertexIndex++] = vertexNode.Value;
                        vertexNode = vertexNode.Next;
                    }
                    while (vertexNode != null && vertexIndex < fragMaxVerts);
                    int uvIndex = 0;
                    LinkedListNode<Vector2> uvNode = this.uvs.First;
                    do
                    {
                        Skidmark.cachedUVs[uvIndex++] = uvNode.Value;
                        uvNode = uvNode.Next;
                    }
                    while (uvNode != null && uvIndex < fragMaxVerts);
                    mesh.Clear();
                    mesh.vertices = Skidmark.cachedVertices;
                    mesh.triangles = Skidmark.cachedIndices;
                    mesh.colors = Skidmark.cachedColors;
                    mesh.uv = Skidmark.cachedUVs;
                }
            }
        }
    }
}
