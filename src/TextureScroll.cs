/*
 * Scrolls a material's texture in one of two ways. With useShader it sets the shader's
 * _ScrollSpeed at Start, pause and restart; otherwise it rewrites mainTextureOffset every fixed
 * step. The speeds seen at Start are kept so RestartScroll can undo PauseScroll.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour {
 
	public float ScrollX;
	public float ScrollY;

	[HideInInspector]
	public float[] defaultValues;
	private bool defaultValuesObtained;

	private Material mat;
	public bool useShader;
 
	void Start ()
	{
		mat = GetComponent<Renderer>().material;
		GetDefaultValues();
		if (useShader)
		{
			mat.SetVector("_ScrollSpeed", new Vector4(ScrollX, ScrollY, 0, 0));
		}
	}

	void FixedUpdate()
	{
		if (useShader)
		{
			return;
		}
 
		// The offset comes from total elapsed time, not an accumulated sum, so after a pause and
		// restart it jumps to Time.time × speed.
		float OffsetX = Time.time * ScrollX;
		float OffsetY = Time.time * ScrollY;
		mat.mainTextureOffset = new Vector2(OffsetX, OffsetY);
	}

	void GetDefaultValues()
	{
		if (defaultValuesObtained) { return; }

		defaultValues = new float[2];
		defaultValues[0] = ScrollX;
		defaultValues[1] = ScrollY;
		defaultValuesObtained = true;
	}

	public void PauseScroll()
	{
		ScrollX = 0;
		ScrollY = 0;
		if (useShader)
		{
			mat.SetVector("_ScrollSpeed", Vector4.zero);
		}
	}

	public void RestartScroll()
	{
		if (defaultValues != null && defaultValues.Length > 1)
		{
			ScrollX = defaultValues[0];
			ScrollY = defaultValues[1];
		}
		
		if (useShader)
		{
			mat.SetVector("_ScrollSpeed", new Vector4(ScrollX, ScrollY, 0, 0));
		}
	}
}
