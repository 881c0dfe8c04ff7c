/*
 * A planet body that spins each physics step at its own random rate times the shared static
 * RotationScale, and fades its sprite toward white over GrappleMoon.DrainTime when drained.
 */
using UnityEngine;

public class CelestialBody : BaseEntity
{
	public static bool displayGravityWell;
	public bool IsSpecial;
    public static float RotationScale = 1;

    [HideInInspector]
    public float rotation;
	
	[HideInInspector]
	public bool canBeGrappled;
	
	Color originalColor;
	
    public float Size { get; protected set; }

	float drainTimer;

	[HideInInspector]
	public int index;
	
	[HideInInspector]
	public int grappleCount;

	protected override void Awake()
	{
		base.Awake();

		// Size is collider radius times x scale, so uniform scale is assumed; SetSize inverts it,
		// e.g. radius 0.5 and size 3 give scale 6.
		Size = GetComponent<SphereCollider>().radius * transform.localScale.x;

        rotation = Random.Range(-1f, 1f);

		canBeGrappled = true;
	}
	
	void Update()
	{
		if (drainTimer > 0)
		{
			drainTimer -= Time.deltaTime;
			// t runs from 1 to 0, so the colour moves from the original toward white; StopDrain
			// freezes it where it is.
			renderer.color = Color.Lerp(Color.white, originalColor, drainTimer / GrappleMoon.DrainTime);
		}
	}

    void FixedUpdate()
    {
		renderer.transform.Rotate(Vector3.forward, rotation * RotationScale);
    }

    public void SetSize(float size)
    {
        Size = size;
        transform.localScale = Vector3.one * Size / GetComponent<SphereCollider>().radius;
    }
	
	public Color DrainColor()
	{
		drainTimer = GrappleMoon.DrainTime;
        originalColor = renderer.color;
		return originalColor;
	}
	
	public void StopDrain()
	{
		drainTimer = 0;
	}
}
