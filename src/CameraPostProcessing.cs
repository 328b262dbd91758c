/*
 * Draws the camera image through one of three shader materials (normal, night or flux) using the
 * required OnRenderImageEffect, and keeps the chosen effect and the brightness in PlayerPrefs2.
 * Awake builds the materials, pushes the levels correction and the stored brightness into all
 * three, then reapplies the stored effect. Every static method goes through the instance field, so
 * none of them can run before Awake. SetBrightness ends by calling SetEffect, which saves the
 * effect name again before it picks a material.
 */
using UnityEngine;

[RequireComponent(typeof(OnRenderImageEffect))]
public class CameraPostProcessing : MonoBehaviour
{

	/// <summary>
	/// Set in Awake. Every static method dereferences it, so calling them before Awake, or with no
	/// instance in the scene, throws.
	/// </summary>
	public static CameraPostProcessing instance;

	public OnRenderImageEffect onRenderImageEffect;
	public enum PostProcessingEffect { None, FluxMode, NightMode }

	float levelsCorrection = 0;

	Material nightShaderMat;
	Material fluxShaderMat;
	Material normalShaderMat;

	void Awake()
	{
		instance = this;

		normalShaderMat = new Material(Shader.Find("PostProcessing/NormalMode"));
		nightShaderMat = new Material(Shader.Find("PostProcessing/NightMode"));
		fluxShaderMat = new Material(Shader.Find("PostProcessing/FluxMode"));

		// Only the flux material gets this tint color. The other two materials never set
		// _FluxColor.
		fluxShaderMat.SetColor("_FluxColor", new Color(0.9764706f, 0.827451f, 0.67058825f, 1));

		// levelsCorrection starts at 0 and is never saved to PlayerPrefs2, so each load applies 0
		// until SetLevelsCorrection is called.
		SetLevelsCorrection(levelsCorrection);
		SetBrightness(GetBrightness());
		SetEffect(GetActiveEffect());
	}

	public static PostProcessingEffect GetActiveEffect()
	{
		PostProcessingEffect effect = PostProcessingEffect.None;

		// A stored string other than the three cases matches no branch and leaves None.
		string effectS = PlayerPrefs2.GetString("PostProcessingEffect", "none");
		switch (effectS)
		{
			case "none":
				effect = PostProcessingEffect.None;
				break;
			case "flux":
				effect = PostProcessingEffect.FluxMode;
				break;
			case "night":
				effect = PostProcessingEffect.NightMode;
				break;
		}

		return effect;
	}

	/// <summary>
	/// Saves the effect name before it is applied. All branches keep the component enabled: None
	/// uses the normal material and does not turn the effect off.
	/// </summary>
	public static void SetEffect(PostProcessingEffect effect)
	{
		PlayerPrefs2.SetString("PostProcessingEffect", GetNameOfEffect(effect));

		switch(effect)
		{
			case PostProcessingEffect.FluxMode:
				instance.onRenderImageEffect.enabled = true;
				instance.onRenderImageEffect.SetMaterial(instance.fluxShaderMat);
				break;
			case PostProcessingEffect.NightMode:
				instance.onRenderImageEffect.enabled = true;
				instance.onRenderImageEffect.SetMaterial(instance.nightShaderMat);
				break;
			case PostProcessingEffect.None:
			default:
				instance.onRenderImageEffect.enabled = true;
				instance.onRenderImageEffect.SetMaterial(instance.normalShaderMat);
				break;
		}
	}

	public static void SetLevelsCorrection(float correction)
	{
		instance.levelsCorrection = correction;

		instance.fluxShaderMat.SetFloat("_LevelsCorrection", correction);
		instance.nightShaderMat.SetFloat("_LevelsCorrection", correction);
		instance.normalShaderMat.SetFloat("_LevelsCorrection", correction);
	}

	public static void SetBrightness(float brightness)
	{
		// Clamped before it is stored and applied, so 1.4 becomes 1 and -0.2 becomes 0.
		brightness = Mathf.Clamp01(brightness);
		PlayerPrefs2.SetFloat("Brightness", brightness);

		instance.fluxShaderMat.SetFloat("_Brightness", brightness);
		instance.nightShaderMat.SetFloat("_Brightness", brightness);
		instance.normalShaderMat.SetFloat("_Brightness", brightness);

		SetEffect(GetActiveEffect());
	}

	static float GetBrightness()
	{
		// With no stored key the default is 1, full brightness.
		return Mathf.Clamp01(PlayerPrefs2.GetFloat("Brightness", 1f));
	}

	static string GetNameOfEffect(PostProcessingEffect effect)
	{
		if(effect == PostProcessingEffect.NightMode)
			return "night";
		else if(effect == PostProcessingEffect.FluxMode)
			return "flux";
		else
			return "none";
	}
}
