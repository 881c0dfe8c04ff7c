/*
 * Each LateUpdate stretches the line renderer from this object to the parent transform; SetColor
 * tints both the sprite and the line.
 */
using UnityEngine;

public class Grapple : BaseEntity
{
    public Transform parent;
    LineRenderer lr;
    public Vector3 parentPos;

    protected override void Awake()
    {
        base.Awake();
        lr = GetComponent<LineRenderer>();
    }

    void LateUpdate()
    {
        lr.SetPosition(0, transform.position);
        lr.SetPosition(1, parent.position);
    }

    public void SetColor(Color c)
    {
        renderer.color = c;
        lr.material.color = c;
    }
}
