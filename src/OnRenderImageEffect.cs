/*
 * Copies each rendered camera image to its destination through the material most recently passed
 * to SetMaterial.
 */
using UnityEngine;

public class OnRenderImageEffect : MonoBehaviour
{
	Material material;

	public void SetMaterial(Material mat)
	{
		material = mat;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}

}
