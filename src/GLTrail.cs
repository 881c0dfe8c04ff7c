/*
 * Records the object's path in a fixed ring buffer and draws it each render as a ribbon of GL
 * quads. Update appends a point once the object turns more than maxAngle degrees from the newest
 * point, and otherwise drags that point along. A full buffer drops its oldest point. Awake also
 * makes a hidden, unparented mesh object whose renderer turns on at two points and off in Clear.
 */
using UnityEngine;

public class GLTrail : BaseEntity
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
            // One slot always stays empty so that full and empty differ: with maxPoints 4, four
            // inserts leave startIndex 1 and endIndex 0, which gives Count 3.
            return endIndex == startIndex - 1 ? maxPoints - 1 : endIndex - startIndex;
        }
    }

    Vector3 lastPos;
    Vector3 lastRight;
    Quaternion lastRot;
    private Material lineMaterial;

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
        trailObj.AddComponent(typeof(MeshRenderer));

        instanceMaterial = new Material(material);
        trailObj.renderer.material = instanceMaterial;
        trailObj.hideFlags = HideFlags.HideInHierarchy;
    }

    void OnDestroy()
    {
        // The hidden trail object and the material copies are not children, so they go here.
        Destroy(trailObj);
        Destroy(instanceMaterial);
        Destroy(lineMaterial);
    }

    /// <summary>
    /// Because this is a struct, update only takes effect when called on the array element itself,
    /// as the callers here do, and not on a copy.
    /// </summary>
    private struct Point
    {
        public Vector3 position;
        public Vector3 right;
        public Quaternion rotation;

        public void update(Vector3 pos, Vector3 right, Quaternion rot)
        {
            position = pos;
            this.right = right;
            rotation = rot;
        }
    }

    void Update()
    {
        finishedEmitting = false;
        if (!emit)
            return;
        if (Vector3.Distance(transform.position, lastPos) < minVertexDistance)
            return;

        // Both indices are zero only when the buffer is empty, at start or after Clear; the point
        // is added twice so that the first segment exists.
        if (startIndex == 0 && endIndex == 0)
        {
            InsertPoint(transform);
            InsertPoint(transform);
        }
        else if (Quaternion.Angle(transform.rotation, points[(endIndex - 1 + maxPoints) % maxPoints].rotation) > maxAngle)
        {
            // Turned more than maxAngle degrees from the newest point's stored rotation, so a new
            // point starts.
            InsertPoint(transform);
        }
        else
        {
            // Otherwise the newest point follows the object but keeps its old rotation, so the
            // angle is still measured from where that segment began.
            points[(endIndex - 1 + maxPoints) % maxPoints].update(transform.position, transform.right, points[(endIndex - 1 + maxPoints) % maxPoints].rotation);
        }

        lastPos = transform.position;
        lastRight = transform.right;
        lastRot = transform.rotation;
    }

    void CreateLineMaterial()
    {
        // Builds the line material once, from inline shader source with alpha blending, no depth
        // writes and no culling, hidden and not saved.
        if (!lineMaterial)
        {
            lineMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass {     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off }     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void OnRenderObject()
    {
        int count = Count;

        CreateLineMaterial();
        // set the current material
        lineMaterial.SetPass(0);

        GL.PushMatrix();
        GL.Begin(GL.QUADS);
        GL.Color(material.color);
        int index;
        int nextIndex;
        // Each quad joins two consecutive points, offset by half the width along the earlier
        // point's right vector; count points give count-1 quads, and fewer than two points give
        // none.
        for (int i = 0; i < count - 1; i++)
        {
            index = (startIndex + i) % maxPoints;
            nextIndex = (startIndex + i + 1) % maxPoints;

            GL.Vertex(points[index].position - points[index].right * width * 0.5f);
            GL.Vertex(points[index].position + points[index].right * width * 0.5f);
            GL.Vertex(points[nextIndex].position + points[index].right * width * 0.5f);
            GL.Vertex(points[nextIndex].position - points[index].right * width * 0.5f);
        }
        
        GL.End();
        GL.PopMatrix();
    }

    public void Clear()
    {
        endIndex = 0;
        startIndex = 0;
        trailObj.renderer.enabled = false;
    }

    void InsertPoint(Transform trans)
    {
        InsertPoint(trans.position, trans.right, trans.rotation);
    }

    void InsertPoint(Vector3 pos, Vector3 right, Quaternion rot)
    {
        // Writes at endIndex and advances; if that meets startIndex the buffer was full, so the
        // oldest point is dropped.
        points[endIndex].update(pos, right, rot);
        endIndex = (endIndex + 1) % maxPoints;

        if (endIndex == startIndex)
        {
            startIndex = (startIndex + 1) % maxPoints;
        }

        if (Count >= 2)
            trailObj.renderer.enabled = true;
    }
}
