/*
 * Scales a ring around a parent body to Size to the power 1.5 (Size 4 gives 8) and spins it at
 * Size degrees per second in a random direction.
 */
using UnityEngine;

public class GravityWell : BaseEntity
{
    public CelestialBody Parent { get; protected set; }
    public float gravityRadius { get; protected set; }

    [HideInInspector]
    public float rotateSpeed;

    public void SetGravityRadius(CelestialBody parent)
    {
        Parent = parent;
        gravityRadius = Mathf.Pow(Parent.Size, 1.5f);
        transform.localScale = Vector3.one * gravityRadius;
        rotateSpeed = Parent.Size * (Random.value > 0.5f ? 1 : -1);
    }

    void Update()
    {
        renderer.transform.Rotate(Vector3.forward, rotateSpeed * Time.deltaTime);
    }
}
