/*
 * Picks a theme from the local date and activates that theme's objects; ThemeAssets is a
 * serialized bundle of the per-theme texture, sprite, node colors, audio name and objects to
 * enable.
 */
using UnityEngine;
using System;

[Serializable]
public class ThemeAssets{
	[SerializeField]
	private Texture2D bgTexture;
	public Texture2D BGTexture { get { return bgTexture; } }

	[SerializeField]
	private Sprite playerSprite;
	public Sprite PlayerSprite { get { return playerSprite; } }

	[SerializeField]
	private Color[] nodeColors;
	public Color[] NodeColors { get { return nodeColors; } }

	[SerializeField]
	private string vocoderAudioName = "RandomVoices";
	public string VocoderAudioName { get { return vocoderAudioName; } }

	[SerializeField]
	GameObject[] thingsToEnable;
	public GameObject[] ThingsToEnable{ get{ return thingsToEnable; } }
}

public enum Theme{
	Normal, Xmas
}

public class ThemeManager : MonoSingleton<ThemeManager> {
	public static Theme Theme{ get; private set; }
	public static ThemeAssets ThemeAssets{ get; private set; }

	[SerializeField]
	ThemeAssets[] themes;

	public static void CheckTheme(){
		DateTime now = DateTime.Now.Date;
		Theme = Theme.Normal;
		if(now.Month == 12 && now.Day >= 24 && now.Day <= 26) Theme = Theme.Xmas;

		// The enum value is the array index (Normal 0, Xmas 1), so themes needs one entry for each
		// Theme value, in enum order.
		ThemeAssets = Instance.themes[(int)Theme];

		for(int i = 0; i < ThemeAssets.ThingsToEnable.Length ; ++i){
			ThemeAssets.ThingsToEnable[i].SetActive(true);
		}
	}
}
