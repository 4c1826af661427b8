/*
 * Builds one child mesh object per waypoint segment of the scene's IRDSWPManager, each with its
 * own cyan material from the given shader and this object's texture, and tagged with its index for
 * IRDSraceLineRendererUpdate to recolour. It then walks the centre waypoints, passing each to
 * AddRaceLine and asking drawMesh to rebuild the segment chosen by a counter that wraps against
 * the right-waypoint index table. When the track auto-closes, one extra section is added at the
 * third centre waypoint, temporarily banked to the slope between a right and left waypoint.
 */
using UnityEngine;

public class IRDSraceLineRenderer : MonoBehaviour
{
    /// <summary>
    /// One cross-section of the strip: centre point, normal, tangent, left and right edges, and
    /// lastIndex, the previous section it joins to, or -1 when it starts a run.
    /// </summary>
    class MarkSection
    {
        public Vector3 pos = Vector3.zero;
        public Vector3 normal = Vector3.zero;
        public Vector4 tangent = Vector4.zero;
        public Vector3 posl = Vector3.zero;
        public Vector3 posr = Vector3.zero;
        public float intensity = 0.0f;
        public int lastIndex;
    }
    private GameObject[] raceLine;
    private int indexShift;
    private int numMarks = 0;
    private bool updated = false;
    MarkSection[] sections = new MarkSection[3];

    public int maxMarks = 1024;
    public float markWidth = 0.275f;
    public float groundOffset = 0.02f;
    public float minDistance = 0.1f;

    public Shader shade;
    
    void Start() {

        //get number of all waypoints of every group and make one rendering object for every
        IRDSWPManager manager = (IRDSWPManager)FindObjectOfType(typeof(IRDSWPManager));
        // GetNumsegments sizes the array while the loop runs to numSegments, so the two must
        // agree.
        raceLine = new GameObject[manager.GetNumsegments()];
        for (int i = 0; i < manager.numSegments; i++) {
            raceLine[i] = new GameObject();
            raceLine[i].AddComponent<MeshFilter>();
            raceLine[i].AddComponent<MeshRenderer>();
            raceLine[i].AddComponent<IRDSraceLineRendererUpdate>();
            // A new Material per object lets each segment's colour change independently.
            raceLine[i].GetComponent<MeshRenderer>().material = new Material(shade);
            raceLine[i].GetComponent<MeshRenderer>().material.SetColor("_Color", Color.cyan);
            raceLine[i].GetComponent<MeshRenderer>().material.SetColor("_Emission", Color.cyan);
            raceLine[i].GetComponent<MeshRenderer>().material.SetColor("_Spec", Color.black);
            raceLine[i].GetComponent<MeshRenderer>().material.mainTexture = GetComponent<Renderer>().material.mainTexture;
            raceLine[i].transform.parent = transform;
            raceLine[i].name = "RaceLine" + i;
            raceLine[i].GetComponent<Renderer>().castShadows = false;
            raceLine[i].GetComponent<Renderer>().receiveShadows = false;
            raceLine[i].GetComponent<IRDSraceLineRendererUpdate>().myNumber = i;
        }

        Transform[] wpC = manager.waypointsSerialized.ToArray();
        Transform[] wpR = manager.waypointsRightSerialized.ToArray();
        Transform[] wpL = manager.waypointsLeftSerialized.ToArray();

        int lastIndex = -1;
        // segment is the one to rebuild; it restarts at 1 on reaching the length of
        // currentWaypointRight, so this loop never selects segment 0.
        int segment = 1;
        foreach (Transform w in wpC)
        {
            if (segment >= IRDSWPManager.currentWaypointRight.Length)
            {
                segment = 1;
            }
            if (segment != 0)
            {
                // Each returned index is fed into the next call, chaining sections.
                lastIndex = AddRaceLine(w.position, w.up, lastIndex);
                drawMesh(segment);
            }
            segment++;
        }

        //auto loop
        if (manager.AutoClose)
        {
            // Saved so the temporary bank applied below can be undone.
            Quaternion savedRotation = wpC[2].rotation;
            Quaternion rotation;

            if (segment >= IRDSWPManager.currentWaypointRight.Length)
            {
                segment = 2;
            }

            // Point a right waypoint at its left partner to read the road's cross slope as its
            // pitch, then restore its rotation.
            rotation = wpR[IRDSWPManager.currentWaypointRight[segment]].rotation;
            wpR[IRDSWPManager.currentWaypointRight[segment]].LookAt(wpL[IRDSWPManager.currentWaypointLeft[segment]]);
            float slope = wpR[IRDSWPManager.currentWaypointRight[segment]].rotation.eulerAngles.x;
            wpR[IRDSWPManager.currentWaypointRight[segment]].rotation = rotation;

            // Roll the third centre waypoint by that slope so the up vector handed to AddRaceLine
            // is banked.
            rotation = Quaternion.Euler(wpC[2].rotation.eulerAngles.x, wpC[2].rotation.eulerAngles.y, slope);
            wpC[2].rotation = rotation;

            lastIndex = AddRaceLine(wpC[2].position, wpC[2].up, lastIndex);
            wpC[2].rotation = savedRotation;
            drawMesh(segment);
        }
    }
    

    /// <summary>
    /// Adds a section of markWidth at pos, lifted groundOffset along normal, joined to the section
    /// at lastIndex (-1 starts a run), and returns its index for the next call; a section closer
    /// than minDistance to the last one is not added and lastIndex comes back. Only the joined
    /// pair is kept, as slots 0 and 1, so drawMesh builds the one quad of the segment it draws.
    /// </summary>
    public int AddRaceLine(Vector3 pos, Vector3 normal, int lastIndex) {
        pos += normal.normalized * groundOffset;
        MarkSection last = null;
        if (lastIndex >= 0 && lastIndex < numMarks) {
            last = sections[lastIndex];
            if ((pos - last.pos).sqrMagnitude < minDistance * minDistance)
                return lastIndex;
            sections[0] = last;
            last.lastIndex = -1;
            numMarks = 1;
        } else {
            numMarks = 0;
        }

        MarkSection curr = new MarkSection();
        curr.pos = pos;
        curr.normal = normal;
        curr.intensity = 1.0f;
        curr.lastIndex = last != null ? 0 : -1;
        curr.posl = curr.posr = pos;
        if (last != null) {
            Vector3 xDir = Vector3.Cross(pos - last.pos, normal).normalized;
            curr.posl = pos + xDir * markWidth * 0.5f;
            curr.posr = pos - xDir * markWidth * 0.5f;
            curr.tangent = new Vector4(xDir.x, xDir.y, xDir.z, 1);
            if (last.posl == last.posr) {
                last.posl = last.pos + xDir * markWidth * 0.5f;
                last.posr = last.pos - xDir * markWidth * 0.5f;
                last.tangent = curr.tangent;
            }
        }
        sections[numMarks] = curr;
        updated = true;
        return numMarks++;
    }

    /// <summary>
    /// Rebuilds mesh w only when updated is set, clearing it so later calls return early. It counts
    /// sections with a recent predecessor, sizes every buffer for exactly that many quads, then
    /// fills them.
    /// </summary>
    void drawMesh(int w) {
        if (!updated)
            return;

        updated = false;

        Mesh m = raceLine[w].GetComponent<MeshFilter>().mesh;
        m.Clear();

        int ln = 0;
        for (int i = 0; i < numMarks && i < maxMarks; i++) {
            // With numMarks 1100 and maxMarks 1024, a section counts only if its lastIndex exceeds
            // 76.
            if (sections[i].lastIndex != -1 && sections[i].lastIndex > numMarks - maxMarks)
                ln++;
        }


        Vector3[] vertices = new Vector3[ln * 4];
        Vector3[] normals = new Vector3[ln * 4];
        Vector4[] tangents = new Vector4[ln * 4];
        Color[] colors = new Color[ln * 4];
        Vector2[] uvs = new Vector2[ln * 4];
        int[] triangles = new int[ln * 6];
        ln = 0;

        for (int i = 0; i < numMarks && i < maxMarks; i++) {
            if (sections[i].lastIndex != -1 && sections[i].lastIndex > numMarks - maxMarks) {
                MarkSection curr = sections[i];
                MarkSection last = sections[curr.lastIndex % maxMarks];

                // Each quad spans from the previous section's edges to the current one's.
                vertices[ln * 4 + 0] = last.posl;
                vertices[ln * 4 + 1] = last.posr;
                vertices[ln * 4 + 2] = curr.posl;
                vertices[ln * 4 + 3] = curr.posr;

                normals[ln * 4 + 0] = last.normal;
                normals[ln * 4 + 1] = last.normal;
                normals[ln * 4 + 2] = curr.normal;
                normals[ln * 4 + 3] = curr.normal;

                tangents[ln * 4 + 0] = last.tangent;
                tangents[ln * 4 + 1] = last.tangent;
                tangents[ln * 4 + 2] = curr.tangent;
                tangents[ln * 4 + 3] = curr.tangent;

                colors[ln * 4 + 0] = new Color(0, 0, 0, 1);
                colors[ln * 4 + 1] = new Color(0, 0, 0, 1);
                colors[ln * 4 + 2] = new Color(0, 0, 0, 1);
                colors[ln * 4 + 3] = new Color(0, 0, 0, 1);

                uvs[ln * 4 + 0] = new Vector2(0, 0);
                uvs[ln * 4 + 1] = new Vector2(1, 0);
                uvs[ln * 4 + 2] = new Vector2(0, 1);
                uvs[ln * 4 + 3] = new Vector2(1, 1);

                // Slots are swapped so the triangles are 0,2,1 and 2,3,1, giving both the same
                // winding.
                triangles[ln * 6 + 0] = ln * 4 + 0;
                triangles[ln * 6 + 2] = ln * 4 + 1;
                triangles[ln * 6 + 1] = ln * 4 + 2;

                triangles[ln * 6 + 3] = ln * 4 + 2;
                triangles[ln * 6 + 5] = ln * 4 + 1;
                triangles[ln * 6 + 4] = ln * 4 + 3;
                ln++;
            }
        }

        m.vertices = vertices;
        m.normals = normals;
        m.tangents = tangents;
        m.triangles = triangles;

        m.colors = colors;
        m.uv = uvs;
    }
}
