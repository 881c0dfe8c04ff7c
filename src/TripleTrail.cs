/*
 * Keeps three trail colours in one trail material, as _Color1 to _Color3, and cycles the colour
 * index through 0 to 2; Awake sets that material's render queue to 7005.
 */
using UnityEngine;

public class TripleTrail : TrailManager
{
    protected override void Awake()
    {
        base.Awake();

        trails[0].material.renderQueue = 7005;
    }

    protected override Color GetTrailColor(int trailIndex)
    {
        // Index 0 maps to _Color1 and index 2 to _Color3.
        return trails[0].material.GetColor("_Color" + (trailIndex + 1));
    }

    protected override void SetTrailColor(int trailIndex, Color c)
    {
        trails[0].material.SetColor("_Color" + (trailIndex + 1), c);
    }

    public override void ResetColors()
    {
        SetTrailColor(0, Colors.EntityColors[0]);
        SetTrailColor(1, Colors.EntityColors[1]);
        SetTrailColor(2, Colors.EntityColors[2]);
    }

    public override void SetNewColor(Color c)
    {
        trailIndex++;
        if (trailIndex >= 3)
        {
            trailIndex = 0;
        }
        trailPreviousColor = GetTrailColor(trailIndex);
        trailNextColor = c;
    }
}
