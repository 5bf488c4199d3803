/*
 * Applies a full-screen radial effect by blitting each camera frame through a material built from
 * a shader found by name. Each frame it passes the time, intensity, moveX, moveY, blurWidth and
 * the source texture size. The four static change values are shared by every instance. Start and
 * OnValidate fill them from the instance fields, and Update copies them back during play, so code
 * elsewhere can animate the effect by writing the statics.
 */
using UnityEngine;
using System;

namespace Saga {
public class CameraBlurRadial : MonoBehaviour {
	
	public Shader shader;
	
	private Vector4 screenResolution;
	
	private const string SHADER_NAME = "SAGA/camera/CameraBlurRadial";
	[Range(0.0f,10.0f)]
	private float blurWidth = 1.0f;
	
	[Range(-0.5f,0.5f)]
	public float intensity = 0.125f;
	[Range(-2.0f,2.0f)]
	public float moveX = 0.5f;
	[Range(-2.0f,2.0f)]
    public float moveY = 0.5f;

    private float timeX = 1.0f;

	private Material cameraMaterial;
	
	public static float changeValue = 0.0f;
	public static float changeValue2 = 0.0f;
	public static float changeValue3 = 0.0f;
	public static float changeValue4 = 0.0f;
	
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
		// These statics are shared, so the last instance to start or validate sets the values that
		// Update copies into every instance.
		changeValue = intensity;
		changeValue2 = moveX;
		changeValue3 = moveY;
		changeValue4 =  blurWidth;
		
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
			// The time input rises by the frame time and restarts at 0 once it passes 100.
			timeX += Time.deltaTime;
			
			if (timeX > 100) timeX = 0;
			
			material.SetFloat("_TimeX", timeX);
			material.SetFloat("_Value", intensity);
			material.SetFloat("_Value2", moveX);
			material.SetFloat("_Value3", moveY);
			material.SetFloat("_Value4", blurWidth);
			// The resolution comes from the source texture rather than the screen, and the last
			// two components are zero.
			material.SetVector("_ScreenResolution", new Vector4(_sourceTexture.width, _sourceTexture.height, 0.0f, 0.0f));
			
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
		changeValue = intensity;
		changeValue2 = moveX;
		changeValue3 = moveY;
		changeValue4 =  blurWidth;
	}
	
	void  Update ()
	{
		if(Application.isPlaying)
		{
			intensity = changeValue;
			moveX = changeValue2;
			moveY = changeValue3;
			blurWidth = changeValue4;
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
