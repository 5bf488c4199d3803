/*
 * Runs every rendered camera frame through a material made from a shader found by name, passing
 * time, the amount and glow settings and the screen size. The static change fields are shared by
 * all instances. Start and OnValidate copy the inspector values into them, and Update copies them
 * back each frame during play, so other code can animate the effect by writing the statics.
 * Without a shader, frames are copied unchanged.
 */
using UnityEngine;
using System;

namespace Saga {
public class CameraBlurBloom : MonoBehaviour {
	
	public Shader shader;
	
	private Vector4 screenResolution;
	
	private const string SHADER_NAME = "SAGA/camera/CameraBlurBloom";

	[Range(0.0f, 10.0f)]
	public float amount  = 4.5f;	//ぼかし具合
	[Range(0.0f, 1.0f)]
    public float glow = 0.5f;	//白飛び具合

    private float timeX = 1.0f;

	private Material cameraMaterial;
	
	//動きを付けるため
	public static float changeAmount = 0.0f;
	public static float changeGlow = 0.0f;
	
	Material material
	{
		get {
			if(cameraMaterial == null)
			{
				cameraMaterial = new Material(shader);
				cameraMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return cameraMaterial;
		}
	}
	
	void Start()
	{
		//変数初期化
		changeAmount = amount;
		changeGlow = glow;
		
		// This replaces any shader assigned in the inspector; the material is created from it
		// lazily on the first render.
		shader = Shader.Find(SHADER_NAME);
		if(!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	}
	
	void OnRenderImage(RenderTexture _sourceTexture, RenderTexture _destTexture)
	{
		if (shader != null)
		{
			timeX += Time.deltaTime;
			
			// timeX grows by the frame time and restarts at 0 once past 100.
			if (timeX > 100) timeX = 0;
			
			material.SetFloat("_TimeX", timeX);
			material.SetFloat("_Amount", amount);
			material.SetFloat("_Glow", glow);
			material.SetVector("_ScreenResolution", new Vector2(Screen.width, Screen.height));
			
			Graphics.Blit(_sourceTexture, _destTexture, material);	
		}
		else
		{
			Graphics.Blit(_sourceTexture, _destTexture);
		}	
		
	}
	
	//動きを付けるため
	void OnValidate()
	{
		changeAmount = amount;
		changeGlow = glow;
	}
	
	void  Update ()
	{
		if(Application.isPlaying)
		{
			amount = changeAmount;
			glow = changeGlow;		
		}
	}

	void OnDisable()
	{
		if( cameraMaterial )
		{
			DestroyImmediate( cameraMaterial );
		}
	}
}
}
