/*
 * Lets the user build and edit a chain of points in the XY plane, and rebuilds a path of box
 * segments along them every frame. Start names and colors the points; arrow keys clone the last
 * point 25 units away, left-drag moves a point and right-click toggles its state flag. LateUpdate
 * then walks each triple of consecutive points, samples a curved or straight line per span, draws
 * debug lines and places pooled cube segments whose mesh comes from CreateCubeMesh and CubeVerts.
 * The five Asset lists hold that pool, index-aligned, and addid is a write cursor shared by
 * CreateCubeMesh and CubeVerts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;

[System.Serializable]
public class WindCapsule : MonoBehaviour {
    /// <summary>
    /// One editable point: its transform is the scene object that is dragged and recolored, and
    /// state is flipped by right-click and read by the path loop to choose between straight and
    /// curved spans.
    /// </summary>
    [System.Serializable]
    public class CurvePoint {
        public bool state;
        public Transform transform;
        public int startID;
        public int endID;
    }

    /// <summary>
    /// Index of the most recently added point, shown white when the mouse is over no point; Start
    /// and every arrow-key press reset it to the last index.
    /// </summary>
    public int spawnCurvePoint;
    private Camera mainCamera;
    /// <summary>
    /// Drag state: moving is set on left-click and cleared on mouse-up, movePnt is the transform
    /// being dragged and moveOffset is where it was grabbed relative to its origin.
    /// </summary>
    private bool moving;
    private Vector3 moveOffset;
    private Transform movePnt;
    public TextAsset envData;
    /// <summary>
    /// ~0 sets every bit, so by default the mouse ray tests all layers.
    /// </summary>
    public LayerMask layerMask = ~0;
    private string xmlFilePath;
    /// <summary>
    /// Ordered path points; the path is built from consecutive triples, so fewer than three give no
    /// segments, and the arrow-key handlers need at least one point to clone.
    /// </summary>
    public List<CurvePoint> CurvePoints = new List<CurvePoint>();
    /// <summary>
    /// Cursor into the mesh arrays: CubeVerts advances it while writing vertices, and
    /// CreateCubeMesh later reuses it to slice the index array, resetting it to zero before each
    /// use.
    /// </summary>
    private int addid;
    /// <summary>
    /// Only the first element is read, applied to all six faces of every segment, so the list must
    /// hold at least one material before a segment is created.
    /// </summary>
    public List<Material> srcMaterials = new List<Material>();
    /// <summary>
    /// Pool of generated segments. These five lists are kept the same length and index-aligned, and
    /// AssetName.Count is the pool size compared against the per-frame segment count.
    /// </summary>
    private List<Transform> AssetTransform = new List<Transform>();
    private List<string> AssetName = new List<string>();
    private List<Vector3> AssetPosition = new List<Vector3>();
    private List<Quaternion> AssetRotation = new List<Quaternion>();
    private List<Vector3> AssetScale = new List<Vector3>();
    private void Start() {
        // Falls back to Camera.main, the camera tagged MainCamera, when none is assigned.
        if (!mainCamera) {
            mainCamera = Camera.main;
        }
        // With an empty list this is -1 and the loop below does nothing.
        spawnCurvePoint = CurvePoints.Count - 1;
        for (int i = 0; i < CurvePoints.Count; i++) {
            (CurvePoints[i].transform).name = "curve" + i;
            // The last point starts white and the others orange, the same scheme LateUpdate
            // applies on hover.
            if (i == spawnCurvePoint) {
                (CurvePoints[i].transform).GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f);
            }
            else {
                (CurvePoints[i].transform).GetComponent<Renderer>().material.color = new Color(0.94f, 0.66f, 0.0f);
            }
        }
    }
	
	/// <summary>
	/// Order within the frame matters: points are added from keys, hover and clicks are handled,
	/// the drag moves a point, and only then is the path rebuilt, so segments follow this frame's
	/// edits.
	/// </summary>
	void LateUpdate () {
        // Each arrow key clones the last point 25 units along that axis, copies its state, and
        // makes the clone the new last and spawn point; offsets are only in X or Y, so z is kept.
        if (Input.GetKeyDown("right")) {
            CurvePoint newCurvePoint = new CurvePoint();
            newCurvePoint.transform = GameObject.Instantiate(CurvePoints[CurvePoints.Count - 1].transform, CurvePoints[CurvePoints.Count - 1].transform.position + Vector3.right * 25, CurvePoints[CurvePoints.Count - 1].transform.localRotation);
            (newCurvePoint.transform).name = "curve" + CurvePoints.Count;
            newCurvePoint.state = CurvePoints[CurvePoints.Count - 1].state;
            CurvePoints.Add(newCurvePoint);
            spawnCurvePoint = CurvePoints.Count - 1;
        }
        if (Input.GetKeyDown("left")) {
            CurvePoint newCurvePoint = new CurvePoint();
            newCurvePoint.transform = GameObject.Instantiate(CurvePoints[CurvePoints.Count - 1].transform, CurvePoints[CurvePoints.Count - 1].transform.position + Vector3.right * -25, CurvePoints[CurvePoints.Count - 1].transform.localRotation);
            (newCurvePoint.transform).name = "curve" + CurvePoints.Count;
            newCurvePoint.state = CurvePoints[CurvePoints.Count - 1].state;
            CurvePoints.Add(newCurvePoint);
            spawnCurvePoint = CurvePoints.Count - 1;
        }
        if (Input.GetKeyDown("up")) {
            CurvePoint newCurvePoint = new CurvePoint();
            newCurvePoint.transform = GameObject.Instantiate(CurvePoints[CurvePoints.Count - 1].transform, CurvePoints[CurvePoints.Count - 1].transform.position + Vector3.up * 25, CurvePoints[CurvePoints.Count - 1].transform.localRotation);
            (newCurvePoint.transform).name = "curve" + CurvePoints.Count;
            newCurvePoint.state = CurvePoints[CurvePoints.Count - 1].state;
            CurvePoints.Add(newCurvePoint);
            spawnCurvePoint = CurvePoints.Count - 1;
        }
        if (Input.GetKeyDown("down")) {
            CurvePoint newCurvePoint = new CurvePoint();
            newCurvePoint.transform = GameObject.Instantiate(CurvePoints[CurvePoints.Count - 1].transform, CurvePoints[CurvePoints.Count - 1].transform.position + Vector3.up * -25, CurvePoints[CurvePoints.Count - 1].transform.localRotation);
            (newCurvePoint.transform).name = "curve" + CurvePoints.Count;
            newCurvePoint.state = CurvePoints[CurvePoints.Count - 1].state;
            CurvePoints.Add(newCurvePoint);
            spawnCurvePoint = CurvePoints.Count - 1;
        }
        RaycastHit hit;
        // Mouse ray up to 1000 units; when it misses, point colors stay as they were last frame.
        if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000, layerMask)) {
            bool pointFound = false;
            for (int i = 0; i < CurvePoints.Count; i++) {
                // pointFound stops after the first matching point, so only one point is highlighted
                // white and the rest are reset to orange.
                if (!pointFound && hit.transform == (CurvePoints[i].transform)) {
                    // Left-click starts a drag and stores the hit point's offset from the point's
                    // origin, so the point does not jump to the cursor.
                    if (Input.GetMouseButtonDown(0)) {
                        movePnt = hit.transform;
                        moveOffset = hit.point - hit.transform.position;
                        moving = true;
                    }
                    else if (Input.GetMouseButtonDown(1)) {
                        CurvePoints[i].state = !CurvePoints[i].state;
                    }
                    (CurvePoints[i].transform).GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f);
                    pointFound = true;
                }
                else {
                    (CurvePoints[i].transform).GetComponent<Renderer>().material.color = new Color(0.94f, 0.66f, 0.0f);
                }
            }
            // The cursor is over no point: all were reset to orange above, so the spawn point is
            // shown white instead.
            if (!pointFound) {
                (CurvePoints[spawnCurvePoint].transform).GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f);
            }
        }
        // Release is checked outside the raycast, so a drag ends on mouse-up even when the cursor
        // is over no collider.
        if (Input.GetMouseButtonUp(0)) {
            moving = false;
        }
        if (moving) {
            // Subtracting moveOffset and keeping the point's own z confines the drag to the XY
            // plane; if the ray misses, the point stays put for that frame.
            if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000, layerMask)) {
                Vector3 pos = hit.point - moveOffset;
                pos.z = movePnt.position.z;
                movePnt.position = pos;
            }
        }
        #region Draw Atlas
        // d counts segments placed this frame and indexes the pool; entries from d onward are
        // hidden after the loop.
        int d = 0;
        // Each i handles the span from point i to i+1 using the triple i, i+1, i+2, so the last
        // span needs the extra block further down.
        for (int i = 0; i < CurvePoints.Count - 2; i++) {
            Vector3 pos = CurvePoints[i].transform.position;
            // Samples for the span pair: distance/8, clamped to 4..8, truncated, doubled. A
            // 25-unit gap gives 3.125 → 4 → 8, 50 gives 6 → 12, 100 gives 8 → 16; the result is
            // even and this loop uses the first half.
            float sectionCount = Mathf.Round((int)Mathf.Clamp((CurvePoints[i].transform.position - CurvePoints[i + 1].transform.position).magnitude / 8, 4, 8) * 2);
            for (int seg = 0; seg < (int)(sectionCount / 2); seg++) {
                // Ratios run from 1/sectionCount up to exactly 0.5, where curvepnt reaches the
                // middle point, so this half covers point i to point i+1; with 8 they are 0.125,
                // 0.25, 0.375, 0.5.
                float ratio = (seg + 1f) / sectionCount;
                
				Vector3 pnt = curvepnt(CurvePoints[i].transform.position, CurvePoints[i + 1].transform.position, CurvePoints[i + 2].transform.position, ratio);

                // Both points unflagged, or the first span with point i+1 unflagged: a straight
                // line from i to i+1, with the ratio doubled to run 0..1.
                if ((!CurvePoints[i].state && !CurvePoints[i + 1].state) || (i <= 0 && !CurvePoints[i + 1].state)) {
                    pnt = Vector3.Lerp(CurvePoints[i].transform.position, CurvePoints[i + 1].transform.position, ratio * 2);
                }
                else if (i > 0) {
                    // dStart is the second half of the previous triple's curve, which also runs
                    // from point i to i+1 over ratios 0.5..1. Both flagged: blend from that curve
                    // to the current one along the span; only point i flagged: previous curve
                    // alone; only i+1 flagged: current curve kept.
                    Vector3 dStart = curvepnt(CurvePoints[i - 1].transform.position, CurvePoints[i].transform.position, CurvePoints[i + 1].transform.position, ratio + 0.5f);
                    if (CurvePoints[i].state && CurvePoints[i + 1].state) {
                        pnt = Vector3.Lerp(dStart, pnt, ratio * 2);
                    }
                    else if (!CurvePoints[i + 1].state) {
                        pnt = dStart;
                    }
                }

                // Debug lines in the Scene view show the path edges at z = -12.5 and 12.5,
                // matching the segment depth of 25, plus a rung joining them at each sample.
                Debug.DrawLine(new Vector3(pos.x, pos.y, -12.5f), new Vector3(pnt.x, pnt.y, -12.5f), Color.black);
                Debug.DrawLine(new Vector3(pos.x, pos.y, 12.5f), new Vector3(pnt.x, pnt.y, 12.5f), Color.black);
                Debug.DrawLine(new Vector3(pos.x, pos.y, -12.5f), new Vector3(pos.x, pos.y, 12.5f), Color.black);

                // The box is centered between the two samples at z = 0 and turned about Z to the
                // line's angle; x scale is the chord length, so the unit cube spans from pos to
                // pnt, 0.75 thick.
                Vector2 offset = new Vector2(pos.x - pnt.x, pos.y - pnt.y);
                Vector3 position = new Vector3((pos.x + pnt.x) / 2, (pos.y + pnt.y) / 2, 0);
                
				Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg);
                
				Vector3 scale = new Vector3((offset).magnitude, 0.75f, 25);
                
				Color color = new Color(0.25f, 0.25f, 0.25f, 1f);

                d++;
                // Grow the pool only when this frame needs more segments than exist; otherwise
                // reuse slot d-1, re-enabling it in case the hiding loop below turned it off last
                // frame.
                if (AssetName.Count < d) {
                    CreateSegment("Segment"+AssetName.Count, position, rotation, scale, color, true, -1);
                }
                else {
                    AssetTransform[d - 1].GetComponent<Renderer>().enabled = true;
                    AssetTransform[d - 1].GetComponent<Collider>().enabled = true;
                    AssetTransform[d - 1].position = position;
                    AssetTransform[d - 1].localRotation = rotation;
                    AssetTransform[d - 1].localScale = scale;
                    AssetPosition[d - 1] = position;
                    AssetRotation[d - 1] = rotation;
                    AssetScale[d - 1] = scale;
                }
                // The next segment starts where this one ended, keeping the chain continuous.
                pos = pnt;
            }
            // Last triple only: the span from i+1 to i+2 has no later i to draw it, so the second
            // half of this curve is traced here, with a sample count from that span's own length.
            // This block draws debug lines only and places no segments.
            if (i == CurvePoints.Count - 3) {
                sectionCount = Mathf.Round((int)Mathf.Clamp((CurvePoints[i + 1].transform.position - CurvePoints[i + 2].transform.position).magnitude / 8, 4, 8) * 2);
                for (int seg = (int)(sectionCount / 2); seg < (int)sectionCount; seg++) {
                    float ratio = (seg + 1f) / sectionCount;
                    Vector3 pnt = curvepnt(CurvePoints[i].transform.position, CurvePoints[i + 1].transform.position, CurvePoints[i + 2].transform.position, ratio);
                    // Here i always equals Count-3, so the test reduces to point i+1 being
                    // unflagged, giving a straight line to the last point with (ratio-0.5)*2
                    // running 0..1; otherwise the current curve is kept.
                    if ((!CurvePoints[i + 1].state && !CurvePoints[i + 2].state) || (i >= CurvePoints.Count - 3 && !CurvePoints[i + 1].state)) {
                        pnt = Vector3.Lerp(CurvePoints[i + 1].transform.position, CurvePoints[i + 2].transform.position, (ratio - 0.5f) * 2);
                    }
                    else if (i < CurvePoints.Count - 3) {
                        Vector3 dEnd = curvepnt(CurvePoints[i + 1].transform.position, CurvePoints[i + 2].transform.position, CurvePoints[i + 3].transform.position, ratio - 0.5f);
                        if (CurvePoints[i + 1].state && CurvePoints[i + 2].state) {
                            pnt = Vector3.Lerp(pnt, dEnd, (ratio - 0.5f) * 2);
                        }
                        else if (CurvePoints[i + 1].state == false) {
                            pnt = dEnd;
                        }
                    }
                    Debug.DrawLine(new Vector3(pos.x, pos.y, -12.5f), new Vector3(pnt.x, pnt.y, -12.5f), Color.black);
                    Debug.DrawLine(new Vector3(pos.x, pos.y, 12.5f), new Vector3(pnt.x, pnt.y, 12.5f), Color.black);
                    Debug.DrawLine(new Vector3(pos.x, pos.y, -12.5f), new Vector3(pos.x, pos.y, 12.5f), Color.black);
                    pos = pnt;
                }
            }
        }
        // Pool entries beyond this frame's count are hidden rather than destroyed, and their
        // colliders disabled so raycasts no longer hit them.
        for (int i = d; i < AssetName.Count; i++) {
            AssetTransform[i].GetComponent<Renderer>().enabled = false;
            AssetTransform[i].GetComponent<Collider>().enabled = false;
        }
        #endregion
    }
    /// <summary>
    /// Makes one cube segment and records it in the pool: appended when addToAssets is true,
    /// otherwise written over slot i, which must already exist.
    /// </summary>
    void CreateSegment(string name, Vector3 position, Quaternion rotation, Vector3 scale, Color color, bool addToAssets, int i) {
        GameObject newSegment = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Layer 2 is Unity's built-in Ignore Raycast layer. The tag must exist in the project's
        // tag list, as Unity throws when an undefined tag is set.
        newSegment.layer = 2;
        newSegment.transform.gameObject.tag = "Sand";
        newSegment.transform.name = name;
        newSegment.transform.position = position;
        newSegment.transform.rotation = rotation;
        newSegment.transform.localScale = scale;

        MeshFilter filter = newSegment.GetComponent<MeshFilter>();
        // The primitive's mesh is replaced by the six-submesh cube built below, one material slot
        // per face, each set to srcMaterials[0].
        CreateCubeMesh(filter, (newSegment.transform).GetComponent<Renderer>(), new Material[] { srcMaterials[0], srcMaterials[0], srcMaterials[0], srcMaterials[0], srcMaterials[0], srcMaterials[0] });
        // Reading materials gives this renderer its own instances, so setting _Color tints only
        // this segment.
        foreach (Material material in newSegment.transform.GetComponent<Renderer>().materials) {
            material.SetColor("_Color", color);
        }
        if (addToAssets) {
            AssetTransform.Add(newSegment.transform);
            AssetName.Add(name);
            AssetPosition.Add(position);
            AssetRotation.Add(rotation);
            AssetScale.Add(scale);
        }
        else {
            AssetTransform[i] = newSegment.transform;
            AssetName[i] = name;
            AssetPosition[i] = position;
            AssetRotation[i] = rotation;
            AssetScale[i] = scale;
        }
    }
    /// <summary>
    /// Builds a unit cube with four separate vertices per face and splits its triangles into six
    /// submeshes, one per material. x, y and z are points per axis, so 2 means one section each
    /// way.
    /// </summary>
    void CreateCubeMesh(MeshFilter meshFilter, Renderer renderer, Material[] materials) {
        meshFilter.mesh = new Mesh();
        int x = 2;
        int y = 2;
        int z = 2;
        #region Setup
        Vector3[] verticeIDs = new Vector3[]{
                new Vector3(-.5f, -.5f, -.5f),
                new Vector3( .5f, -.5f, -.5f),
                new Vector3( .5f, -.5f,  .5f),
                new Vector3(-.5f, -.5f,  .5f),
                new Vector3(-.5f,  .5f,  .5f),
                new Vector3( .5f,  .5f,  .5f),
                new Vector3( .5f,  .5f, -.5f),
                new Vector3(-.5f,  .5f, -.5f),
                new Vector3(-.5f, -.5f,  .5f),
                new Vector3( .5f, -.5f,  .5f),
                new Vector3( .5f,  .5f,  .5f),
                new Vector3(-.5f,  .5f,  .5f),
                new Vector3( .5f, -.5f, -.5f),
                new Vector3(-.5f, -.5f, -.5f),
                new Vector3(-.5f,  .5f, -.5f),
                new Vector3( .5f,  .5f, -.5f),
                new Vector3( .5f, -.5f,  .5f),
                new Vector3( .5f, -.5f, -.5f),
                new Vector3( .5f,  .5f, -.5f),
                new Vector3( .5f,  .5f,  .5f),
                new Vector3(-.5f, -.5f, -.5f),
                new Vector3(-.5f, -.5f,  .5f),
                new Vector3(-.5f,  .5f,  .5f),
                new Vector3(-.5f,  .5f, -.5f)
        };
        Vector2[] uvIDs = new Vector2[]{
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1)
        };
        Vector3[] normalIDs = new Vector3[] {
            new Vector3(0f, -1f, 0f),
            new Vector3(0, 1, 0),
            new Vector3(0, 0, 1),
            new Vector3(0, 0, -1),
            new Vector3(1, 0, 0),
            new Vector3(-1, 0, 0)
        };

        // Quads per face pair times two faces times four vertices: (1+1+1)*8 = 24 with the values
        // above, four per face.
        int numVertices = ((x - 1) * (y - 1) + (x - 1) * (z - 1) + (y - 1) * (z - 1)) * (2 * 4);
        Vector3[] vertices = new Vector3[numVertices];
        Vector2[] uvs = new Vector2[numVertices];
        Vector3[] normals = new Vector3[numVertices];
        Color[] colors = new Color[numVertices];

        // CubeVerts writes at addid and advances it by 4, so it has to start at zero.
        addid = 0;
        #endregion
        // Faces are emitted in order: 0 and 1 span X and Z, 2 and 3 span X and Y, 4 and 5 span Y
        // and Z; i also picks the face's corners, uvs and normal in CubeVerts, and iv is 1 for the
        // first face of each pair and 0 for the second.
        for (int i = 0; i < 6; i++) {
            if (i < 2) {
                for (int ix = 0; ix < x - 1; ix++) {
                    for (int iz = 0; iz < z - 1; iz++) {
                        CubeVerts(vertices, uvs, normals, colors, verticeIDs, uvIDs, normalIDs, ix, x, i, y, iz, z, ix, x, iz, z, i);
                    }
                }
            }
            else if (i > 1 && i < 4) {
                int iv = 1 - (i - 2);
                for (int ix = 0; ix < x - 1; ix++) {
                    for (int iy = 0; iy < y - 1; iy++) {
                        CubeVerts(vertices, uvs, normals, colors, verticeIDs, uvIDs, normalIDs, ix, x, iy, y, iv, z, ix, x, iy, y, i);
                    }
                }
            }
            else {
                int iv = 1 - (i - 4);
                for (int iy = 0; iy < y - 1; iy++) {
                    for (int iz = 0; iz < z - 1; iz++) {
                        CubeVerts(vertices, uvs, normals, colors, verticeIDs, uvIDs, normalIDs, iv, x, iy, y, iz, z, iy, y, iz, z, i);
                    }
                }
            }
        }
        // Two triangles per quad, six indices each: 3*12 = 36. Quad k uses vertices 4k..4k+3 as
        // (0,1,2) and (0,2,3), matching the order CubeVerts writes them.
        int[] indices = new int[((x - 1) * (y - 1) + (x - 1) * (z - 1) + (y - 1) * (z - 1)) * (12) /*2*6*/];
        for (int i = 0; i < indices.Length / 6; i++) {
            int idv = i * 6;
            int vir = i * 4;
            indices[idv] = vir;
            indices[idv + 1] = vir + 1;
            indices[idv + 2] = vir + 2;
            indices[idv + 3] = vir;
            indices[idv + 4] = vir + 2;
            indices[idv + 5] = vir + 3;
        }
        // Vertices are assigned before triangles because Unity checks each index against the
        // current vertex count.
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.normals = normals;
        meshFilter.mesh.colors = colors;
        meshFilter.mesh.triangles = indices;
        // Six submeshes give each face its own material; the index array is then cut into six
        // consecutive runs in face order.
        meshFilter.mesh.subMeshCount = 6;
        renderer.sharedMaterials = materials;
        // addid now serves as a read cursor into indices. With one section per axis each N is 6:
        // down reads 0..5, up 6..11, forward 12..17, back 18..23, right 24..29, left 30..35.
        addid = 0;
        int N = 6 * (x - 1) * (z - 1);
        int[] downFace = new int[N];
        int[] upFace = new int[N];
        for (int i = 0; i < N; i++) {
            downFace[i] = indices[addid];
            upFace[i] = indices[addid + N];
            addid++;
        }
        // Skip the run just copied into upFace.
        addid = addid + N;
        N = 6 * (x - 1) * (y - 1);
        int[] forwardFace = new int[N];
        int[] backFace = new int[N];
        for (int i = 0; i < N; i++) {
            forwardFace[i] = indices[addid];
            backFace[i] = indices[addid + N];
            addid++;
        }
        addid += N;
        N = 6 * (y - 1) * (z - 1);
        int[] rightFace = new int[N];
        int[] leftFace = new int[N];
        for (int i = 0; i < N; i++) {
            rightFace[i] = indices[addid];
            leftFace[i] = indices[addid + N];
            addid++;
        }
        meshFilter.mesh.SetTriangles(downFace, 0);
        meshFilter.mesh.SetTriangles(upFace, 1);
        meshFilter.mesh.SetTriangles(forwardFace, 2);
        meshFilter.mesh.SetTriangles(backFace, 3);
        meshFilter.mesh.SetTriangles(rightFace, 4);
        meshFilter.mesh.SetTriangles(leftFace, 5);
    }
    /// <summary>
    /// Fills one quad at addid from face i's four corners (verticeIDs and uvIDs at i*4..i*4+3),
    /// lerping each component by section index over sections-1. With two points per axis t is 0 or
    /// at least 1 and Mathf.Lerp clamps, so the four vertices and uvs equal that face's corners in
    /// order; the face's constant axis has equal ends, so its index has no effect.
    /// </summary>
    void CubeVerts(Vector3[] vertices, Vector2[] uvs, Vector3[] normals, Color[] colors, Vector3[] verticeIDs, Vector2[] uvIDs, Vector3[] normalIDs, int x, int xSections, int y, int ySections, int z, int zSections, int u, int uSections, int v, int vSections, int i) {
        int vid = i * 4;

        vertices[addid] = new Vector3(Mathf.Lerp(verticeIDs[vid + 0].x, verticeIDs[vid + 1].x, (float)x / ((float)xSections - 1)), Mathf.Lerp(verticeIDs[vid + 0].y, verticeIDs[vid + 3].y, (float)y / ((float)ySections - 1)), Mathf.Lerp(verticeIDs[vid + 0].z, verticeIDs[vid + 3].z, (float)z / ((float)zSections - 1)));
        vertices[addid + 1] = new Vector3(Mathf.Lerp(verticeIDs[vid + 0].x, verticeIDs[vid + 1].x, (x + 1f) / ((float)xSections - 1)), Mathf.Lerp(verticeIDs[vid + 1].y, verticeIDs[vid + 2].y, (float)y / ((float)ySections - 1)), Mathf.Lerp(verticeIDs[vid + 1].z, verticeIDs[vid + 2].z, (float)z / ((float)zSections - 1)));
        vertices[addid + 2] = new Vector3(Mathf.Lerp(verticeIDs[vid + 2].x, verticeIDs[vid + 3].x, (float)x / ((float)xSections - 1)), Mathf.Lerp(verticeIDs[vid + 1].y, verticeIDs[vid + 2].y, (y + 1f) / ((float)ySections - 1)), Mathf.Lerp(verticeIDs[vid + 1].z, verticeIDs[vid + 2].z, (z + 1f) / ((float)zSections - 1)));
        vertices[addid + 3] = new Vector3(Mathf.Lerp(verticeIDs[vid + 2].x, verticeIDs[vid + 3].x, (x + 1f) / ((float)xSections - 1)), Mathf.Lerp(verticeIDs[vid + 0].y, verticeIDs[vid + 3].y, (y + 1f) / ((float)ySections - 1)), Mathf.Lerp(verticeIDs[vid + 0].z, verticeIDs[vid + 3].z, (z + 1f) / ((float)zSections - 1)));
        uvs[addid] = new Vector2(Mathf.Lerp(uvIDs[vid + 0].x, uvIDs[vid + 1].x, (float)u / ((float)uSections - 1)), Mathf.Lerp(uvIDs[vid + 0].y, uvIDs[vid + 3].y, (float)v / ((float)vSections - 1)));
        uvs[addid + 1] = new Vector2(Mathf.Lerp(uvIDs[vid + 0].x, uvIDs[vid + 1].x, (u + 1f) / ((float)uSections - 1)), Mathf.Lerp(uvIDs[vid + 1].y, uvIDs[vid + 2].y, (float)v / ((float)vSections - 1)));
        uvs[addid + 2] = new Vector2(Mathf.Lerp(uvIDs[vid + 2].x, uvIDs[vid + 3].x, (float)u / ((float)uSections - 1)), Mathf.Lerp(uvIDs[vid + 1].y, uvIDs[vid + 2].y, (v + 1f) / ((float)vSections - 1)));
        uvs[addid + 3] = new Vector2(Mathf.Lerp(uvIDs[vid + 2].x, uvIDs[vid + 3].x, (u + 1f) / ((float)uSections - 1)), Mathf.Lerp(uvIDs[vid + 0].y, uvIDs[vid + 3].y, (v + 1f) / ((float)vSections - 1)));

        // All four vertices of a face share its flat normal, normalIDs[i].
        normals[addid] = normalIDs[i];
        normals[addid + 1] = normalIDs[i];
        normals[addid + 2] = normalIDs[i];
        normals[addid + 3] = normalIDs[i];

        // Vertex colors are drawn at random each time a mesh is built.
        colors[addid] = new Color(Random.value, Random.value, Random.value, Random.value);
        colors[addid + 1] = new Color(Random.value, Random.value, Random.value, Random.value);
        colors[addid + 2] = new Color(Random.value, Random.value, Random.value, Random.value);
        colors[addid + 3] = new Color(Random.value, Random.value, Random.value, Random.value);

        // Advance the shared cursor by one quad.
        addid = addid + 4;
    }
    /// <summary>
    /// Quadratic Bezier through pA at ratio 0, pP at 0.5 and pC at 1: the control point works out
    /// to 2*pP - (pA+pC)/2. For pA (0,0), pP (1,1), pC (2,0) the control is (1,2), and at 0.5 the
    /// two lerps give (0.5,1) and (1.5,1), whose midpoint is (1,1).
    /// </summary>
    public Vector3 curvepnt(Vector3 pA, Vector3 pP, Vector3 pC, float ratio) {
        Vector3 controlPoint = ((pP * 2 - pC / 2) * 2 - pA) / 2;
        Vector3 dstart = ((pA) + (controlPoint - (pA)) * ratio);
        Vector3 dend = (controlPoint + ((pC) - controlPoint) * ratio);
        return dstart + ((dend) - dstart) * ratio;
    }
}
