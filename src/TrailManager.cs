/*
 * Drives a set of child TrailRenderers. Awake gives each one its own material copy, stores its
 * starting local position and sets its lifetime to trailLength. Colour changes cycle through the
 * trails: SetNewColor picks the next trail and remembers its colour, and SetColorBlend then fades
 * it to the new colour. Subclasses override the colour access, Update and Grappled.
 */
using UnityEngine;
using System.Collections;

public class TrailManager : BaseEntity
{
    public TrailRenderer[] trails;
    protected int trailIndex;
    protected Color trailPreviousColor;
    protected Color trailNextColor;

    Vector3[] trailInitialPositions;

    public static float trailLength = 1000f;
    protected bool Paused { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        trailPreviousColor = Color.white;
        trails = GetComponentsInChildren<TrailRenderer>();
        trailInitialPositions = new Vector3[trails.Length];
        for (int i = 0; i < trails.Length; i++)
        {
            // The copy keeps colour changes from reaching the shared material.
            trails[i].material = new Material(trails[i].material);
            trailInitialPositions[i] = trails[i].transform.localPosition;
        }
        ResetTrailTime();
    }

    public void ResetTrailTime()
    {
        ResetTrailTime(trailLength);
    }

    public void ResetTrailTime(float duration)
    {
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].time = duration;
        }
    }

    protected virtual void Update()
    {
    }

    public void Reset()
    {
        // The coroutine clears the history over one frame, while the positions go back at once.
        StartCoroutine(ResetTrailRenderers());

        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].transform.localPosition = trailInitialPositions[i];
        }
    }

    IEnumerator ResetTrailRenderers()
    {
        float t = trails[0].time;
        for (int i = 0; i < trails.Length; i++)
        {
            // A negative time clears the TrailRenderer history; the original time is put back one
            // frame later, unless a new time was set in between.
            trails[i].time = -1;
        }

        yield return 1;

        for (int i = 0; i < trails.Length; i++)
        {
            if (trails[i].time == -1)
                trails[i].time = t;
        }
        ResetColors();
    }

    public virtual void Pause(bool pause)
    {
        Paused = pause;
    }

    public virtual void Grappled(bool grappledOn)
    {

    }

    public virtual void ResetColors()
    {
        for (int i = 0; i < trails.Length; i++)
        {
            SetTrailColor(i, Colors.EntityColors[i]);
        }
    }

    protected virtual Color GetTrailColor(int trailIndex)
    {
        return trails[trailIndex].material.color;
    }

    protected virtual void SetTrailColor(int trailIndex, Color c)
    {
        trails[trailIndex].material.color = c;
    }

    public virtual void SetNewColor(Color c)
    {
        trailIndex ++;
        // Wraps to 0, so with three trails the order from a start of 0 is 1, 2, 0, 1 and so on.
        if (trailIndex >= trails.Length)
        {
            trailIndex = 0;
        }
        trailPreviousColor = GetTrailColor(trailIndex);
        trailNextColor = c;
    }

    public void SetColorBlend(float drainTime)
    {
        // A fraction of 1 gives the old colour and 0 the new one; GrappleMoon passes its remaining
        // drain time divided by DrainTime.
        SetTrailColor(trailIndex, Color.Lerp(trailNextColor, trailPreviousColor, drainTime));
    }

    public void JagTrails(Vector3 killNormal)
    {
        // Crossing the kill normal with forward gives a direction in the XY plane at right angles
        // to it; each trail is nudged up to 0.0125 either way along that direction.
        killNormal = Vector3.Cross(killNormal, Vector3.forward);

        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].transform.position += killNormal * Random.Range(-0.0125f, 0.0125f);
        }
    }
}
