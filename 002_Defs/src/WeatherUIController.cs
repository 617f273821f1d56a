/*
 * Shows the current and next weather icons, hiding either icon whose model is null; icons are
 * looked up by weather id in a sprite collection taken from MpFactory.
 */
using Ext;
using UnityEngine;

public class WeatherUIController : MonoBehaviour
{
	[SerializeField] private tk2dSprite currentSprite = null;
	[SerializeField] private tk2dSprite nextSprite = null;
	[SerializeField] private tk2dTextMesh nextLabel = null;
	
	private tk2dSpriteCollectionData weatherIconSpriteCollection = null;
	/// <summary>
	/// Fetched on first use and then cached, so nothing is loaded when both weathers are null.
	/// </summary>
	private tk2dSpriteCollectionData WeatherIconSpriteCollection
	{
		get
		{
			if(this.weatherIconSpriteCollection == null)
			{
				this.weatherIconSpriteCollection = MpFactory.Instance.GetWeatherIcon();
			}
			
			return this.weatherIconSpriteCollection;
		}
	}
	
	public void Setup(MpWeatherRotationModel currentWeather, MpWeatherRotationModel nextWeather)
	{
		if(currentWeather != null)
		{
			this.currentSprite.gameObject.SetActive(true);
			this.currentSprite.SetSprite(this.WeatherIconSpriteCollection, SpriteNameHelper.Coop.GetWeatherIcon(currentWeather.id));
		}
		else
		{
			this.currentSprite.gameObject.SetActive(false);
		}
		
		if(nextWeather != null)
		{
			this.nextSprite.gameObject.SetActive(true);
			this.nextSprite.SetSprite(this.WeatherIconSpriteCollection, SpriteNameHelper.Coop.GetWeatherIcon(nextWeather.id));
		}
		else
		{
			this.nextSprite.gameObject.SetActive(false);
		}
	}
}
