/*
 * Animates a UI text once it is enabled, over Duration seconds. Colour comes from Gradient sampled
 * through ColorCurve, scale comes from ScaleCurve, and the position follows PositionCurve. The
 * motion is either a local offset from the current spot or a world-space move to a fixed end
 * point. OnEnable applies the starting colour and starts the coroutine. In end-point mode,
 * arriving refreshes the score display through ScoreManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FloatingText : MonoBehaviour
{
	[Header("Global")]
	public float Duration = 1f;
	public Vector3 PositionOffset = new Vector3(0f, 1f, 0f);

	[Header("Position")]
	public RectTransform RectTransform;
	public AnimationCurve PositionCurve;

	[Header("Scale")]
	public float ScaleAmplitude = 1f;
	public AnimationCurve ScaleCurve;

	[Header("Color")]
	public Gradient Gradient;
	public AnimationCurve ColorCurve;
	public List<Graphic> GraphicsToColor = new List<Graphic>();
	/// <summary>
	/// Only the alpha of these effect colours follows the animation; their RGB stays as authored.
	/// </summary>
	public List<Shadow> BaseMeshEffectToColorAlpha = new List<Shadow>();

	[Header("Components")]
	public Text Text;
	public Canvas MyCanvas;

	[Header("Override position")]
	public bool ShouldOverrideEndPosition;
	public Vector3 OverrideEndPosition;

	public Vector2 Position
	{
		get { return RectTransform.localPosition; }
		set { RectTransform.localPosition = value; }
	}

	/// <summary>
	/// Replaces every colour key with c but leaves the alpha keys, so the text then fades only
	/// through the gradient's alpha.
	/// </summary>
	public void SetStartingColors(Color c)
	{
		GradientColorKey[] colorKey = Gradient.colorKeys;
		for (int i = 0; i < colorKey.Length; i++)
		{
			colorKey[i].color = c;
		}
		Gradient.colorKeys = colorKey;
		SetColor(c);
	}

	private void SetColor(Color c)
	{
		for (int i = 0; i < GraphicsToColor.Count; i++)
		{
			GraphicsToColor[i].color = c;
		}

		for (int i = 0; i < BaseMeshEffectToColorAlpha.Count; i++)
		{
			Color colorAlpha = BaseMeshEffectToColorAlpha[i].effectColor;
			colorAlpha.a = c.a;
			BaseMeshEffectToColorAlpha[i].effectColor = colorAlpha;
		}
	}
	
	private void OnEnable()
	{
		if (RectTransform == null) RectTransform = GetComponent<RectTransform>();

		SetColor(Gradient.Evaluate(0f));
		MyCanvas.enabled = true;
		// Runs again on every enable; disabling the object stops it.
		StartCoroutine("CRT");
	}

	private IEnumerator CRT()
	{
		// Position is a Vector2, so in local mode the start's z is 0.
		Vector3 startPosition = Position;
		Vector3 endPosition = startPosition + PositionOffset;

		// In this mode start and end are world positions, set through RectTransform.position
		// instead of localPosition.
		if (ShouldOverrideEndPosition)
		{
			startPosition = RectTransform.position;
			endPosition = OverrideEndPosition;
		}

		float t = 0f;
		float step;
		float scale;
		// step stays in [0,1); e.g. Duration 2 and t 0.5 give step 0.25. With Duration 0 the loop
		// is skipped and only the final values apply.
		while (t < Duration)
		{
			step = t / Duration;
			SetColor(Gradient.Evaluate(ColorCurve.Evaluate(step)));

			scale = ScaleAmplitude * ScaleCurve.Evaluate(step);
			RectTransform.localScale = new Vector3(scale, scale, scale);

			if(ShouldOverrideEndPosition)
			{
				RectTransform.position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(step));
			}
			else
			{
				Position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(step));
			}

			t += Time.deltaTime;
			yield return null;
		}
		// t advances by frame time and never yields step 1 inside the loop, so the end state is
		// set explicitly here.
		SetColor(Gradient.Evaluate(ColorCurve.Evaluate(1f)));

		scale = ScaleAmplitude * ScaleCurve.Evaluate(1f);
		RectTransform.localScale = new Vector3(scale, scale, scale);
		if (ShouldOverrideEndPosition)
		{
			RectTransform.position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(1f));
			// A score text has reached the score display, which counts up one step.
			ScoreManager.Instance.ChangeDisplayCount(false);
			ScoreManager.Instance.RefreshScoreSingleUpdate();
		}
		else
		{
			Position = Vector3.Lerp(startPosition, endPosition, PositionCurve.Evaluate(1f));
		}
	}

}
