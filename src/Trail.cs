/*
 * Records the object's path in a fixed ring buffer and builds it into a ribbon mesh on a hidden,
 * unparented object. Update adds a point when the object turns more than maxAngle degrees from the
 * newest point, and otherwise drags that point along. Each case asks Rebuild for the matching
 * amount of mesh work. Clear marks every point unused and hides the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trail : BaseEntity
{
    public Material material;
    Material instanceMaterial;
    public int maxPoints = 100;
    public float maxAngle = 2;
    public float width;
    public float minVertexDistance;
    public bool emit = true;
    private bool finishedEmitting = true;

    private GameObject trailObj;
    private Mesh mesh;
    Point[] points;
    int startIndex;
    int endIndex;
    int Count
    {
        get
        {
            // Once the buffer has wrapped, endIndex sits one behind startIndex and this reports
            // maxPoints: with maxPoints 4, four inserts leave start 1, end 0 and Count 4.
            return endIndex == startIndex - 1 ? maxPoints : endIndex - startIndex;
        }
    }

    Vector3 lastPos;
    Quaternion lastRot;

    /// <summary>
    /// Vertex and index lists are kept between rebuilds; vertices hold two per point, with the
    /// newest point first.
    /// </summary>
    List<Vector3> vertices;
    List<int> triangles;

    protected override void Awake()
    {
        base.Awake();

        points = new Point[maxPoints];
        for (int i = 0; i < maxPoints; i++)
        {
            points[i] = new Point();
        }

        trailObj = new GameObject("Trail");
        trailObj.transform.parent = null;
        trailObj.transform.position = Vector3.zero;
        trailObj.transform.rotation = Quaternion.identity;
        trailObj.transform.localScale = Vector3.one;
        MeshFilter meshFilter = trailObj.AddComponent(typeof(MeshFilter)) as MeshFilter;
        mesh = meshFilter.mesh;
        mesh.MarkDynamic();
        trailObj.AddComponent(typeof(MeshRenderer));

        instanceMaterial = new Material(material);
        trailObj.renderer.material = instanceMaterial;
        trailObj.hideFlags = HideFlags.HideInHierarchy;
    }

    void OnDestroy()
    {
        // The hidden trail object and the material copy are not children, so they go here.
        Destroy(trailObj);
        Destroy(instanceMaterial);
    }

    void Update()
    {
        finishedEmitting = false;
        if (!emit)
            return;
        if (Vector3.Distance(transform.position, lastPos) < minVertexDistance)
            return;

        if (startIndex == 0 && endIndex == 0)
        {
            InsertPoint(transform);
            InsertPoint(transform);
            Rebuild(RebuildMode.RebuildAll);
        }
        else if (Quaternion.Angle(transform.rotation, points[(endIndex - 1 + maxPoints) % maxPoints].rotation) > maxAngle)
        {
            InsertPoint(transform);
            Rebuild(RebuildMode.PointAdded);
        }
        else
        {
            // Drags the newest point to the current position and keeps its rotation, so only its
            // two vertices need moving.
            points[(endIndex - 1 + maxPoints) % maxPoints].update(transform.position, points[(endIndex - 1 + maxPoints) % maxPoints].rotation);
            Rebuild(RebuildMode.MoveLastVertices);
        }

        lastPos = transform.position;
        lastRot = transform.rotation;
    }

    void Rebuild(RebuildMode rebuildMode)
    {
        int count = Count;

        // A wrapped buffer leaves the mesh as it was.
        if (count == maxPoints)
            return;

        if (vertices == null)
            rebuildMode = RebuildMode.RebuildAll;

        int index;
        if (rebuildMode == RebuildMode.MoveLastVertices)
        {
            // Vertices are stored newest-first, so slots 0 and 1 hold the newest point's two
            // edges.
            vertices[1] = points[(endIndex - 1 + maxPoints) % maxPoints].position + transform.right * width * 0.5f;
            vertices[0] = points[(endIndex - 1 + maxPoints) % maxPoints].position - transform.right * width * 0.5f;
        }
        else if (rebuildMode == RebuildMode.PointAdded)
        {
            // Starts after the points already in the mesh (two vertices each) and prepends the
            // rest; here the triangle indices are built from each point's slot in the ring.
            for (int i = vertices.Count / 2; i < count; i++)
            {
                index = (startIndex + i) % maxPoints;
                vertices.Insert(0, points[index].position + transform.right * width * 0.5f);
                vertices.Insert(0, points[index].position - transform.right * width * 0.5f);

                int v = index * 2;
                triangles.Insert(0, v);
                triangles.Insert(0, v - 1);
                triangles.Insert(0, v - 2);
                triangles.Insert(0, v - 1);
                triangles.Insert(0, v);
                triangles.Insert(0, v + 1);
            }
        }
        else if (rebuildMode == RebuildMode.RebuildAll)
        {
            // A full rebuild walks the points from oldest to newest and prepends each one, so the
            // lists end up newest-first; every offset uses the object's current right vector.
            vertices = new List<Vector3>(count * 2);
            triangles = new List<int>((count - 1) * 6);
            for (int i = 0; i < count; i++)
            {
                index = (startIndex + i) % maxPoints;
                // if we haven't already used this point
                if (!points[index].enabled)
                    break;
                vertices.Insert(0, points[index].position + transform.right * width * 0.5f);
                vertices.Insert(0, points[index].position - transform.right * width * 0.5f);

                // Create triangle strip
                if (i > 0)
                {
                    // Each point after the first adds two triangles over the quad from v-2 to v+1;
                    // reversing the vertex order still keeps adjacent points at adjacent index
                    // pairs.
                    int v = i * 2;
                    triangles.Insert(0, v);
                    triangles.Insert(0, v - 1);
                    triangles.Insert(0, v - 2);
                    triangles.Insert(0, v - 1);
                    triangles.Insert(0, v);
                    triangles.Insert(0, v + 1);
                }
            }
        }
        else
            return;

        if (vertices.Count > maxPoints * 2)
        {
            // Anything past maxPoints pairs is trimmed from the end, which is where the oldest
            // points sit.
            vertices.RemoveRange(maxPoints * 2, vertices.Count - (maxPoints * 2));
        }

        if (triangles.Count > maxPoints * (maxPoints - 1) * 6)
        {
            triangles.RemoveRange((maxPoints - 1) * 6, triangles.Count - (maxPoints * 2));
        }

        // Clearing first keeps the old triangle list from indexing past a shorter vertex array
        // while the new arrays are assigned.
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
    }

    public void Clear()
    {
        // Unused points stop a full rebuild; resetting both indices makes the next Update start
        // over with two points and a full rebuild.
        for (int i = maxPoints - 1; i >= 0; i--)
            points[i].enabled = false;

        endIndex = 0;
        startIndex = 0;
        trailObj.renderer.enabled = false;
    }

    void InsertPoint(Transform trans)
    {
        InsertPoint(trans.position, trans.rotation);
    }

    void InsertPoint(Vector3 pos, Quaternion rot)
    {
        // Writes at endIndex and advances; meeting startIndex means the buffer was full, so the
        // oldest point is dropped.
        points[endIndex].update(pos, rot);
        endIndex = (endIndex + 1) % maxPoints;

        if (endIndex == startIndex)
        {
            startIndex = (startIndex + 1) % maxPoints;
        }

        if (Count >= 2)
            trailObj.renderer.enabled = true;
    }

    /// <summary>
    /// Because this is a class, the array holds shared instances and update changes them in place;
    /// enabled stays false until the first update.
    /// </summary>
    class Point
    {
        public bool enabled;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        public Point()
        {
            enabled = false;
        }

        public void update(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
            enabled = true;
        }
    }
}
