/*
 * Writes "v1" and, when Settings.Premium is set, a PREMIUM line into the attached label, then
 * removes this component.
 */
using UnityEngine;

public class DisplayVersion : MonoBehaviour
{
    UILabel label;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        label.text = "v" + 1f.ToString("0.##");
        if (Settings.Premium)
        {
            label.text += "\nPREMIUM";
        }

        Destroy(this) ;
    }
}
