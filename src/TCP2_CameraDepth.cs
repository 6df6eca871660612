using UnityEngine;

/// <summary>
/// Toon Shader 2 Image Effects Package - Camera Depth Setter
/// This script allows to rendering depth data to a camera.
/// Render Depth is required for Outline (Image Effect).
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class TCP2_CameraDepth : MonoBehaviour
{
	public bool RenderDepth = true;

	void OnEnable()
	{
		// Set depth rendering
		SetCameraDepth();
	}

	/// <summary>
	/// Reapplies when the field is edited in the inspector. ExecuteInEditMode makes this work in
	/// the editor too.
	/// </summary>
	void OnValidate()
	{
		SetCameraDepth();
	}

	void SetCameraDepth()
	{
		Camera cam = GetComponent<Camera>();
		if(RenderDepth)
		{
			// The bitwise set and clear leave the camera's other depth texture modes untouched.
			cam.depthTextureMode |= DepthTextureMode.Depth;
		}
		else
		{
			cam.depthTextureMode &= ~DepthTextureMode.Depth;
		}
	}
}
