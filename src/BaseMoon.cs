/*
 * Moves a moon with a velocity vector, keeps the vertical camera and distance score following it,
 * and runs a two-second death sequence when it touches a planet. Static helpers classify orbit
 * direction and tangency, and GetClosestCelestialBody picks a body from LevelManager's list. Kill
 * starts dying, Update counts down while slowing every planet's spin through the shared
 * CelestialBody.RotationScale, and SetDead disables the component.
 */
using UnityEngine;

public class BaseMoon : BaseEntity
{
	/// <summary>
	/// Minimum jump in angle treated as crossing the ±PI seam of Atan2 rather than real motion.
	/// </summary>
	const float WrapAngleThreshold = Mathf.PI / 2;
	const float PerpendicularAngleThreshold = 0.1f;
	
    public Vector3 velocity { get; protected set; }

    protected Vector3 orbitCentre;
    public bool LockedInOrbit { get; protected set; }
	
	public float lockedAngle { get; protected set; }
	public float lockedDistance { get; protected set; }
	public float lockedSpeed { get; protected set; }
    protected Rigidbody rigidbody;
	protected bool lockedClockwise;

    public bool Dying { get; protected set; }
    public bool Dead { get; protected set; }
    public bool Paused { get; private set; }

    float deadTimer;
    const float deadTimerMax = 2;
	
	[HideInInspector]
	public bool InputLocked;

    protected override void Awake()
    {
		base.Awake();
        rigidbody = GetComponent<Rigidbody>();
    }

	public virtual void Init()
	{
		enabled = true;
		renderer.enabled = true;
        renderer.transform.rotation = Quaternion.identity;
		collider.enabled = true;
        Dead = Dying = false;
		LockedInOrbit = false;
		// Each Init starts the moon moving straight up at 10 times Settings.MoveSpeed.
		velocity = Vector3.up * (10 * Settings.MoveSpeed);
	}

	public virtual void Pause(bool pause)
	{
		Paused = pause;
	}
	
	public static bool IsClockwise(Vector3 centre, Vector3 orbitPosition, Vector3 velocity, out float angle)
	{
		Vector3 towardsCentre = orbitPosition - centre;
		angle = Mathf.Atan2(towardsCentre.y, towardsCentre.x);
		
		towardsCentre = orbitPosition + velocity - centre;
		float newAngle = Mathf.Atan2(towardsCentre.y, towardsCentre.x);
		
		// Clockwise means the angle around the centre falls over one velocity step, or jumps up by
		// PI/2 or more when crossing from -PI to +PI; e.g. -3.1 to 3.1 counts as clockwise, while
		// 3.1 to -3.1 fails the second test.
		return (angle >= newAngle || angle + WrapAngleThreshold <= newAngle)
				&& angle < newAngle + Mathf.PI - WrapAngleThreshold;
	}
	
	public static bool IsPerpendicular(Vector3 target, Vector3 orbitPosition, Vector3 velocity)
	{
		// Crossing the radial vector with back gives the tangent direction; both angles are folded
		// into [0, PI) so opposite directions match, and the second test catches values either
		// side of the 0/PI seam.
		Vector3 towardsPlanet = Vector3.Cross(orbitPosition - target, Vector3.back);
		float a = Mathf.Atan2(towardsPlanet.y, towardsPlanet.x);
		float v = Mathf.Atan2(velocity.y, velocity.x);
		Debug.Log(a * Mathf.Rad2Deg + " : " + v * Mathf.Rad2Deg);
		a = (a + Mathf.PI) % Mathf.PI;
		v = (v + Mathf.PI) % Mathf.PI;
		return Mathf.Abs(a - v) < PerpendicularAngleThreshold || Mathf.Abs(a - v) > Mathf.PI - PerpendicularAngleThreshold;
	}
	
	public CelestialBody GetClosestCelestialBody(Vector3 position, Vector3 velocity, float maxDistance, bool avoidCollosions = false, CelestialBody previous = null)
	{
		// Distances are measured from a point a quarter of the velocity ahead, not the current
		// position.
		position += velocity * 0.25f;
		
		System.Collections.Generic.List<CelestialBody> bodies = LevelManager.Instance.CelestialBodies;
		CelestialBody closest = null;
		float smallestDist = float.MaxValue;
		bool wasPrevious = false;
		for (int i = bodies.Count - 1; i >= 0; i--)
		{
			// Distance to the surface, taking half of Size as the radius.
			float d = Vector3.Distance(position, bodies[i].transform.position) - bodies[i].Size * 0.5f;
			if (d > maxDistance) continue;
			
			// The previous body carries a 2.5-unit handicap: it wins only if 2.5 nearer than the
			// current best, and a later body displaces it while up to 2.5 farther; e.g. previous
			// at 5 and another at 7 picks the other.
			if (bodies[i] == previous) // Is the previous
			{
				if (d > smallestDist - 10f / 4) continue;
			}
			else
			{
				if (wasPrevious && d > smallestDist + 10f / 4) continue;
				if (!wasPrevious && d > smallestDist) continue;
			}

			if (avoidCollosions && Vector3.Distance(position + velocity.normalized * d, bodies[i].transform.position) <= 1f + bodies[i].Size * 0.5f)
				continue;
			
			if (bodies[i] == previous)
				wasPrevious = true;
			else
				wasPrevious = false;
			
			closest = bodies[i];
			smallestDist = d;
		}
	    return closest;
	}

    public void SpeedUp(float amount)
    {
        // Adds amount per physics step to the speed and keeps the direction; amount 10 at a 0.02
        // step adds 0.2.
        velocity = velocity.normalized * (velocity.magnitude + amount * Time.fixedDeltaTime);
    }

    protected virtual void Update()
    {
        if (Dying && deadTimer > 0)
        {
            deadTimer -= Time.deltaTime;
            // Scales every planet's spin from 1 down to 0 across the two-second countdown.
            CelestialBody.RotationScale = deadTimer / 2;
            if (deadTimer <= 0)
            {
                SetDead();
            }
        }

        if (Dead || Dying) return;
    }

    protected virtual void FixedUpdate()
    {
        if (LevelManager.Instance.vertCamera != null)
        {
            // The camera keeps following while dying; only the distance score stops.
            LevelManager.Instance.vertCamera.SetHeight(transform.position.y, transform.position.x);
        }

        if (Dead || Dying) return;

        ScoreManager.SetDistance(transform.position.y);
    }

    public virtual void Kill(Vector3 killVelocity)
    {
        Dying = true;
		collider.enabled = false;
        deadTimer = deadTimerMax;
        velocity = Vector3.zero;
		renderer.enabled = false;
		Pause(true);
    }

    private void SetDead()
    {
        Dead = true;

        enabled = false;
    }

    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.layer == Layers.Planet)
        {
            Kill(velocity);
        }
    }
	
	protected virtual void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.layer == Layers.Planet)
		{
			Kill(velocity);
		}
	}
	
	public virtual void CollectableCollected(Collectable c)
	{
		ScoreManager.AddToCoins(1);
		ScoreManager.AddToScore(10);
	}
}
