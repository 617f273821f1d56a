using System;
using UnityEngine;

/// <summary>
/// Applies a caller-supplied change to every material of a renderer each LateUpdate. Restore puts
/// the recorded shader back. Setup records the shader of the renderer's material at that moment.
/// Restore writes that one shader to every material and drops the renderer, which also ends the
/// per-frame changes.
/// </summary>
public class MaterialChanger : MonoBehaviour
{
	private Renderer myRenderer;

	private Action<Material> materialChanger;

	private Shader originalShader;

	public void Setup(Renderer myRenderer_, Action<Material> materialChanger_)
	{
		myRenderer = myRenderer_;
		originalShader = null;
		// With no renderer or material, no shader is recorded and Restore changes no materials.
		if (myRenderer != null && myRenderer.material != null)
		{
			originalShader = myRenderer.material.shader;
		}
		materialChanger = materialChanger_;
	}

	public void Restore()
	{
		if (myRenderer != null && originalShader != null)
		{
			for (int i = 0; i < myRenderer.materials.Length; i++)
			{
				myRenderer.materials[i].shader = originalShader;
			}
		}
		myRenderer = null;
	}

	private void LateUpdate()
	{
		// Runs after Update so this frame's material changes apply after other scripts' Update
		// calls.
		if (myRenderer != null && materialChanger != null)
		{
			for (int i = 0; i < myRenderer.materials.Length; i++)
			{
				materialChanger(myRenderer.materials[i]);
			}
		}
	}
}
