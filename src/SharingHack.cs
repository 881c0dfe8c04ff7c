/*
 * Encodes shareTexture to PNG under a fixed name in persistentDataPath, overwriting the last file,
 * then hands that path to the Android share sheet or the gallery.
 */
using UnityEngine;
using UnionAssets.FLE;

public class SharingHack : MonoSingleton<SharingHack>
{
	public Texture2D shareTexture;
	
	public void ShareSocial(string title, string body)
	{
		string file = 	SaveImageToDevice(shareTexture);
		
		EtceteraAndroid.shareWithNativeShareIntent(title, body, "Something", file);
	}
	
	public void SaveToPhotoGallery()
	{
		string file = SaveImageToDevice(shareTexture);
		
		EtceteraAndroid.saveImageToGallery(file, "Screenshot");
		
		// The confirmation is shown as soon as the save call returns.
		Messages.CreateMessage("Image Saved", "Image saved to photo gallery.");
	}
	
	string SaveImageToDevice(Texture2D texture)
	{
		byte[] bytes = texture.EncodeToPNG();
		string filePath = System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png");
		System.IO.File.WriteAllBytes(filePath, bytes);
		return filePath;
	}
}
