/*
 * Fades UI widgets' alpha between 0 and maxAlpha. Fade starts a fade at once; FadeAfter stores a
 * direction and a delay, which Update counts down before it calls Fade.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour
{
    [SerializeField] UIWidget[] widgets;

    [SerializeField] bool initiallyVisible = true;
    [SerializeField] float fadeSpeed = 1f;
    [SerializeField] float maxAlpha = 1f;

    bool fadeIn;
    bool fading;
    float timer;
    bool toFade;

    void Start()
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].alpha = initiallyVisible ? maxAlpha : 0;
        }
    }

    void Update()
    {
        if (fading)
        {
            if (widgets.Length == 0)
            {
                fading = false;
                return;
            }
            for (int i = 0; i < widgets.Length; i++)
            {
                // Alpha moves by maxAlpha/fadeSpeed per second, so a full fade takes fadeSpeed
                // seconds: maxAlpha 1 and fadeSpeed 2 give 0.5 per second, done in 2 s.
                widgets[i].alpha = Mathf.Clamp(widgets[i].alpha + ((maxAlpha / fadeSpeed) * (fadeIn ? 1 : -1) * Time.deltaTime), 0, maxAlpha);
            }

            // Only the first widget decides when fading stops; the clamp lets it land exactly on
            // maxAlpha or 0.
            if (fadeIn && widgets[0].alpha == maxAlpha)
            {
                fading = false;
            }
            else if (!fadeIn && widgets[0].alpha == 0)
            {
                fading = false;
            }
        }
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Fade(toFade);
            }
        }
    }

    public void Fade(bool fadeIn)
    {
        this.fadeIn = fadeIn;
        fading = true;
    }

    public void FadeAfter(bool fadeIn, float waitTimer)
    {
        toFade = fadeIn;
        timer = waitTimer;
    }
}
