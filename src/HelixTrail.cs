/*
 * Swings the first two trails side to side in opposite directions along local x, using a sine of
 * amplitude helixDistance whose frequency switches to helixLoopSpeed while grappled.
 */
using UnityEngine;

public class HelixTrail : TrailManager
{
    public float helixSpeed = 10f;
    public float helixLoopSpeed = 50f;
    public float helixDistance = 0.5f;
    float speed;

    protected override void Awake()
    {
        base.Awake();

        speed = helixSpeed;
    }

    protected override void Update()
    {
        if (Paused)
        {
            return;
        }
        trails[0].transform.localPosition = Vector3.right * Mathf.Sin(Time.time * speed) * helixDistance;
        // The second trail mirrors the first.
        trails[1].transform.localPosition = -trails[0].transform.localPosition;
    }

    public override void Grappled(bool grappledOn)
    {
        base.Grappled(grappledOn);
        speed = grappledOn ? helixLoopSpeed : helixSpeed;
    }
}
