// Stand-in for the NGUI plug-in: widgets (labels, sprites, textures) with their alpha, colour and anchors;
// layout and drawing are not rebuilt. Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

/// <summary>
/// One side's anchor of a widget; whole anchors may be shared between widgets.
/// </summary>
public class UIWidgetAnchor
{
    public float relative;
}

public class UIWidget : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
    public float aspectRatio = 1f;
    public UIWidgetAnchor leftAnchor = new UIWidgetAnchor();
    public UIWidgetAnchor rightAnchor = new UIWidgetAnchor();
    public UIWidgetAnchor topAnchor = new UIWidgetAnchor();
    public UIWidgetAnchor bottomAnchor = new UIWidgetAnchor();

    /// <summary>
    /// The colour's alpha.
    /// </summary>
    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>
    /// Layout is not rebuilt here, so there is nothing to recalculate.
    /// </summary>
    public void ResetAndUpdateAnchors()
    {
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
