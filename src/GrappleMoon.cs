/*
 * Player moon that flies straight until it latches onto a celestial body and orbits it. A press,
 * made while the grapple head is retracted, picks the nearest body in range. FixedUpdate then
 * parks the head on that body and latches the orbit once the moon starts moving away from it.
 * Releasing input turns the orbit's tangent into the new velocity and frees the target. Colours
 * drained from targets are blended into the grapple and trail over DrainTime, and several
 * achievements are tracked along the way.
 */
using UnityEngine;

public class GrappleMoon : BaseMoon
{
    CelestialBody grappleTarget;
    /// <summary>
    /// Set only when a target's drain colour is not white, and passed into every target search.
    /// </summary>
    CelestialBody lastGrappleTarget;
    public static float grappleRange = 20f;
    float grappleSpeed;
    [HideInInspector] public GravityWell orbitCircle;
    [HideInInspector] public float timeSinceGrappled;
    [HideInInspector] public Grapple grapple;

    [SerializeField] TrailManager[] trailTypes;
    TrailManager trail;
    [SerializeField] Transform trailParent;

    public static float DrainTime = 0.5f;

    float nextColorTimer;
    Color previousColor;
    Color nextColor;

    float lastDistance = float.MaxValue;

    /// <summary>
    /// The moon's y at the last press, or 0 after Init; the climb and NoHands achievements read it.
    /// </summary>
    float distanceLastTouch;

    int consecutiveNodes = 0;
    int lastNodeID = -999;
    bool didFullRotation = false;
    float fullRotations;

    int grappleReachedEdge = 0;    // 0 = None, -1 = Left, 1 = Right, 10 = Both edges

    protected override void Awake()
    {
        base.Awake();
        nextColor = Color.white;
        previousColor = Color.white;

        SetTrailType();
        LevelEdge.SetBlocked(true);
    }

    public override void Init()
    {
        base.Init();
        // Head speed scales with range: a range of 20 gives 3, and the head retracts at 0.75 of
        // that, 2.25 units per fixed step.
        grappleSpeed = grappleRange * 0.15f;
        grapple.gameObject.SetActive(true);
        orbitCircle.renderer.enabled = false;
        rigidbody.rotation = Quaternion.identity;
        rigidbody.velocity = Vector3.zero;
        trail.Reset();

        distanceLastTouch = 0f;
        lastNodeID = -999;
        consecutiveNodes = 0;
        didFullRotation = false;
    }

    public void ResetTrailTime()
    {
        trail.ResetTrailTime();
    }

    void SetTrailType()
    {
        if (trail != null)
        {
            Destroy(trail);
        }

        int type = Settings.PlayerTrail;

        // Any setting outside 0 to 2 falls back to the first trail type.
        if (type < 0 || type >= 3)
        {
            type = 0;
        }

        TrailManager prefab = trailTypes[type];
        trail = Instantiate(prefab) as TrailManager;
        trail.transform.parent = trailParent;
        trail.transform.localPosition = Vector3.zero;
    }

    public float GetTrailBottom()
    {
        return trail.trails[0].bounds.min.y;
    }

    public override void Pause(bool pause)
    {
        base.Pause(pause);

        trail.Pause(pause);
    }

    public bool GrappleTargetLocked { get; protected set; }

    protected override void Update()
    {
        base.Update();

        if (nextColorTimer > 0)
        {
            nextColorTimer -= Time.deltaTime;
            // The blend fraction runs from 1 to 0 over DrainTime, so the colour goes from
            // previousColor to nextColor; with DrainTime 0.5, it is halfway after 0.25 s.
            Color newColor = Color.Lerp(nextColor, previousColor, nextColorTimer / DrainTime);
            grapple.SetColor(newColor);
            trail.SetColorBlend(nextColorTimer/DrainTime);
        }
        
        if (!Paused && !Dead && !Dying)
        {
            if (!InputLocked)
            {
                if (InputManager.IsUp() && LockedInOrbit)
                {
                    // The new velocity is the orbit tangent: crossing Vector3.back with the
                    // moon-to-centre vector gives a perpendicular in the XY plane, which is scaled
                    // to the current speed and flipped by lockedClockwise.
                    velocity = Vector3.Cross(Vector3.back, orbitCentre - transform.position).normalized * velocity.magnitude * (lockedClockwise ? 1 : -1);
                    LockedInOrbit = false;
                    orbitCircle.renderer.enabled = false;
                    GrappleRelease();
                }

                if (InputManager.IsDown() && grappleTarget == null)
                {
                    // Recorded on every press made with no target, even if no target is then
                    // found.
                    distanceLastTouch = transform.position.y;
                    // A new target is searched for only while the head is within 1 unit of the
                    // moon, so a press during retraction only records the y.
                    if (Vector3.Distance(grapple.transform.position, transform.position) < 1f)
                    {
                        grappleTarget = GetClosestCelestialBody(transform.position, velocity, grappleRange, true, lastGrappleTarget);
                        if (grappleTarget != null)
                        {
                            // A fresh target clears the previous reading, so the first distance
                            // measured cannot trigger a latch.
                            lastDistance = float.MaxValue;
                        }
                    }
                }
            }

            if (!LockedInOrbit)
            {
                timeSinceGrappled += Time.deltaTime;
            }
        }

        if (transform.position.y - distanceLastTouch > 200f)
        {
            AchievementManager.UnlockAchievement(Achievements.NeatFreak);
        }

        if (!didFullRotation)
        {
            // Slalom needs y above 300 without having swept more than half a turn around any body
            // since Init.
            if (transform.position.y > 300f)
            {
                AchievementManager.UnlockAchievement(Achievements.Slalom);
            }
        }
    }

    protected override void FixedUpdate()
    {
        if (Paused)
        {
            return;
        }

        base.FixedUpdate();

        if (LockedInOrbit)
        {
            // lockedAngle is in radians and lockedSpeed in radians per second; the moon is placed
            // on the circle directly rather than driven by velocity.
            lockedAngle += lockedSpeed * Time.fixedDeltaTime;
            rigidbody.MovePosition(orbitCentre + new Vector3(lockedDistance * Mathf.Cos(lockedAngle), lockedDistance * Mathf.Sin(lockedAngle), 0));
            if (lockedSpeed > 0)
            {
                renderer.transform.rotation = Quaternion.Euler(0, 0, lockedAngle * Mathf.Rad2Deg);
            }
            else
            {
                renderer.transform.rotation = Quaternion.Euler(0, 0, lockedAngle * Mathf.Rad2Deg + 180);
            }

            // Angle swept since latching, in radians; more than PI counts as a half turn, more
            // than 10 PI as five full turns. The speed's size is added, so both spins count.
            fullRotations += Mathf.Abs(lockedSpeed) * Time.fixedDeltaTime;
            if (fullRotations > Mathf.PI * 10)
            {
                AchievementManager.UnlockAchievement(Achievements.Overnoded);
            }
            else if (fullRotations > Mathf.PI)
            {
                didFullRotation = true;
            }

            // At 10, both edges have been crossed during this latch and nothing more is checked
            // until GrappleOn resets it to 0.
            if (grappleReachedEdge != 10)
            {
                if (transform.position.x > LevelManager.LevelBounds)
                {
                    if (grappleReachedEdge == -1)
                    {
                        grappleReachedEdge = 10;
                        AchievementManager.UnlockAchievement(Achievements.WatchOut);
                    }
                    else
                    {
                        grappleReachedEdge = 1;
                    }
                }
                else if (transform.position.x < -LevelManager.LevelBounds)
                {
                    if (grappleReachedEdge == 1)
                    {
                        grappleReachedEdge = 10;
                        AchievementManager.UnlockAchievement(Achievements.WatchOut);
                    }
                    else
                    {
                        grappleReachedEdge = -1;
                    }
                }
            }
        }
        if (!LockedInOrbit)
        {
            rigidbody.MovePosition(transform.position + velocity * Time.fixedDeltaTime);
        }

        if (grappleTarget != null)
        {
            if (!LockedInOrbit)
            {
                // While not latched, the head sits on the target each step, and the target is
                // dropped once it lies beyond grappleRange.
                grapple.transform.position = grappleTarget.transform.position;
                if (Vector3.Distance(grapple.transform.position, transform.position) > grappleRange)
                {
                    grappleTarget = null;
                }
                else if (Vector3.Distance(grapple.transform.position, grappleTarget.transform.position) < 0.05f)
                {
                    GrappleHitTarget();

                    float currentDistance = Vector3.Distance(transform.position, grapple.transform.position);
                    // Latches on the first step at which the distance grows, just after closest
                    // approach: readings of 5, 4, 3.8 and then 3.9 latch at 3.9.
                    if (currentDistance > lastDistance)
                    {
                        GrappleOn(grappleTarget);
                    }
                    lastDistance = currentDistance;
                }
            }
        }
        else
        {
            // With no target, the head moves toward where the moon will be on the next step, by at
            // most grappleSpeed*0.75 per fixed step.
            grapple.transform.position = Vector3.MoveTowards(grapple.transform.position, transform.position + velocity * Time.fixedDeltaTime, grappleSpeed * 0.75f);
        }
    }

    void GrappleHitTarget()
    {
        GrappleTargetLocked = true;

        // Draining and the colour blend run only for a body other than the last colour source; a
        // white drain colour starts no blend and leaves lastGrappleTarget unchanged.
        if (lastGrappleTarget != grappleTarget)
        {
            grappleTarget.canBeGrappled = false;
            previousColor = nextColor;
            nextColor = grappleTarget.DrainColor();
            if (nextColor != Color.white)
            {
                nextColorTimer = DrainTime;
                trail.SetNewColor(nextColor);

                lastGrappleTarget = grappleTarget;
                grappleTarget.renderer.color = Color.white;
                if (Settings.SpeedsUp)
                {
                    SpeedUp(25f);
                }
            }
            LevelEdge.SetBlocked(false);
        }
    }

    void GrappleOn(CelestialBody target)
    {
        AudioController.Play("grapple launch");
        grappleReachedEdge = 0;
        fullRotations = 0;

        target.grappleCount++;
        // Fires exactly on the fifth latch to the same body.
        if (target.grappleCount == 5)
        {
            AchievementManager.UnlockAchievement(Achievements.FullyNoded);
        }

        // A run continues when the target's index is one above that of the previous latch;
        // KindaClingy fires at 10 in a row and TooClingy at 20, and any other target resets the
        // run to 0.
        if (lastNodeID == target.index - 1)
        {
            consecutiveNodes++;
            if (consecutiveNodes == 20)
            {
                AchievementManager.UnlockAchievement(Achievements.TooClingy);
            }
            if (consecutiveNodes == 10)
            {
                AchievementManager.UnlockAchievement(Achievements.KindaClingy);
            }
        }
        else
        {
            consecutiveNodes = 0;
        }
        lastNodeID = target.index;

        orbitCentre = grappleTarget.transform.position;
        LockedInOrbit = true;
        lockedDistance = Vector3.Distance(orbitCentre, transform.position);
        // Angular speed is linear speed over radius: speed 6 at distance 3 gives 2 rad/s, negated
        // when IsClockwise reports true; lockedClockwise records whether the result stayed
        // positive.
        lockedSpeed = velocity.magnitude / lockedDistance;
        float angle = 0;
        if (BaseMoon.IsClockwise(orbitCentre, transform.position, velocity, out angle))
        {
            lockedSpeed *= -1;
        }
        lockedClockwise = lockedSpeed > 0;

        lockedAngle = angle;

        // The circle is drawn at z 10, while orbitCentre itself goes back to z 0 for the orbit
        // maths.
        orbitCentre.z = 10;
        orbitCircle.transform.position = orbitCentre;
        orbitCentre.z = 0;
        orbitCircle.renderer.enabled = true;

        orbitCircle.transform.localScale = Vector3.one * lockedDistance * 1.325f;
        lastDistance = float.MaxValue;

        grappleTarget.rotation = lockedSpeed;
        // The score is ten times the body's size, truncated: a size of 2.57 gives 25.
        ScoreManager.AddToScore((int)(grappleTarget.Size * 10f));

        LevelEdge.SetBlocked(false);
        trail.Grappled(true);
    }

    void GrappleRelease()
    {
        // Without a held target, only the timer reset below runs.
        if (grappleTarget != null)
        {
            GrappleTargetLocked = false;
            grappleTarget.StopDrain();
            grappleTarget = null;
            LevelEdge.SetBlocked(true);
            trail.Grappled(false);

            // Points the sprite's up axis along the velocity: atan2 gives the heading measured
            // from +x, and 90 degrees is subtracted.
            renderer.transform.rotation = Quaternion.Euler (Vector3.forward * (Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg - 90f));
        }

        timeSinceGrappled = 0;
    }

    public override void Kill(Vector3 killNormal)
    {
        LockedInOrbit = false;
        GrappleRelease();
        grapple.gameObject.SetActive(false);
        orbitCircle.renderer.enabled = false;

        LevelManager.Instance.MoonDied(transform.position, killNormal, grapple.renderer.color);
        trail.JagTrails(killNormal);
        // A distanceLastTouch still at the 0 set by Init means no press was recorded before death,
        // or that the press came at y 0.
        if (distanceLastTouch == 0)
        {
            AchievementManager.UnlockAchievement(Achievements.NoHands);
        }
        base.Kill(killNormal);
    }

    public void CancelInput()
    {
        // Drops the latch and the target without calling GrappleRelease, so the trail, the level
        // edge and the drain are left as they were.
        LockedInOrbit = false;
        InputManager.CancelInput(0f);
        grappleTarget = null;
    }

    public CelestialBody GetGrappleTarget()
    {
        return grappleTarget;
    }

    public void TutorialStraightShot()
    {
        velocity = Vector3.up * velocity.magnitude;
        GrappleRelease();
    }

    public void SetGrappleTarget(CelestialBody target)
    {
        grappleTarget = target;
    }
}
