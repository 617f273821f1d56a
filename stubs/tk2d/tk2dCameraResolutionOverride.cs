// Stands in for 2D Toolkit's tk2dCameraResolutionOverride: a setting of how the camera scales for a screen size.
using UnityEngine;

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum MatchByType
	{
		Resolution,
		AspectRatio,
		Wildcard
	}

	public enum AutoScaleMode
	{
		None,
		FitWidth,
		FitHeight,
		FitVisible
	}

	public enum FitMode
	{
		Constant,
		Center
	}

	public MatchByType matchBy = MatchByType.Resolution;

	public int width;

	public int height;

	public float aspectRatioNumerator = 4.0f;

	public float aspectRatioDenominator = 3.0f;

	public float scale = 1.0f;

	public Vector2 offsetPixels = Vector2.zero;

	public AutoScaleMode autoScaleMode = AutoScaleMode.None;

	public FitMode fitMode = FitMode.Constant;

	/// <summary>Whether this setting is for a screen of that size.</summary>
	public bool Match(int pixelWidth, int pixelHeight)
	{
		switch (matchBy)
		{
			case MatchByType.Wildcard:
				return true;
			case MatchByType.AspectRatio:
				return Mathf.Approximately(pixelWidth * aspectRatioDenominator, pixelHeight * aspectRatioNumerator);
			default:
				return pixelWidth == width && pixelHeight == height;
		}
	}
}
