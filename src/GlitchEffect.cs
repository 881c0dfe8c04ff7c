/*
 * Renders the scene a second time through a hidden helper camera with a replacement shader into an
 * off-screen texture, then blits the camera's image through a glitch material. Start disables the
 * component where image effects are unsupported and records the culling mask. OnEnable creates the
 * texture and the helper, and OnDisable destroys them. Each frame OnPreRender renders the helper,
 * and OnRenderImage sets the two slider values before the blit.
 */
using System;
using UnityEngine;

public class GlitchEffect : MonoBehaviour
{
	public Material glitchMaterial = null;
	public Shader glitchReplaceShader = null;
	[Range(0, 0.01f)]
	public float glitchWavelength;
	[Range(0, 0.01f)]
	public float glitchMagnitude;

	private Camera shaderCamera = null;
	private int shaderCullingMask;
	private Rect normalizedRect;
	private RenderTexture replaceRenderTexture;
	
	public void Start()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			Debug.Log("Disabling the Glitch Effect. Image effects are not supported (do you have Unity Pro?)");
			enabled = false;
		}
		normalizedRect = new Rect(0f, 0f, 1f, 1f);
		shaderCullingMask = camera.cullingMask;
	}

	public void OnEnable()
	{
		// The texture takes this camera's pixel size at enable time and has a 16-bit depth buffer.
		replaceRenderTexture = new RenderTexture((int)camera.pixelWidth, (int)camera.pixelHeight, 16, RenderTextureFormat.ARGB32);
		replaceRenderTexture.wrapMode = TextureWrapMode.Clamp;
		replaceRenderTexture.useMipMap = false;
		replaceRenderTexture.filterMode = FilterMode.Bilinear;
		replaceRenderTexture.Create();
		glitchMaterial.SetTexture("_MainTex", replaceRenderTexture);
		shaderCamera = new GameObject("Glitch Effect", typeof(Camera)).camera;
		shaderCamera.gameObject.hideFlags = HideFlags.HideAndDontSave;
	}
	
	public void OnDisable()
	{
		glitchMaterial.mainTexture = null;
		camera.targetTexture = null;
		// The hidden camera goes with its GameObject, and the render texture made at enable goes too.
		DestroyObject(shaderCamera.gameObject);
		DestroyObject(replaceRenderTexture);
	}

	public void OnPreRender()
	{
		shaderCamera.CopyFrom(camera);
		shaderCamera.backgroundColor = Color.clear;
		shaderCamera.clearFlags = CameraClearFlags.SolidColor;
		shaderCamera.renderingPath = RenderingPath.Forward;
		shaderCamera.targetTexture = replaceRenderTexture;
		shaderCamera.rect = normalizedRect;
		// shaderCullingMask is this camera's mask as read at Start.
		shaderCamera.cullingMask = shaderCullingMask;
		// Copying first and then overriding keeps the view in step with this camera while forcing
		// a transparent clear and the helper's own target; each object is drawn with the subshader
		// whose RenderType tag matches its own.
		shaderCamera.RenderWithShader(glitchReplaceShader, "RenderType");
	}
	
	public void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		glitchMaterial.SetFloat("_Glitchbandwidth", glitchWavelength);
		glitchMaterial.SetFloat("_GlitchMagnitude", glitchMagnitude);
		RenderGlitch(source, destination);
	}

	void RenderGlitch(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, glitchMaterial);
	}
}
