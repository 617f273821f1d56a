/*
 * Mirrors the menu button and the weather UI horizontally for left-hand mode. Awake records their
 * original X positions, Start applies the current setting, and Update reapplies it when
 * GameManager's flag changes. Setup always works from the stored originals, so an X of 200 becomes
 * -200 in left-hand mode and goes back to 200 afterwards, with no drift.
 */
using UnityEngine;


public class CoopMapTopUIController : MonoBehaviour
{
  [SerializeField]
  private GameObject menuButtonObj;

  [SerializeField]
  private GameObject weatherUIObj;

  private bool isLeftHand;

  private float originalMenuButtonPosX;

  private float originalWeatherUIPosX;

  private void Awake()
  {
    originalMenuButtonPosX = menuButtonObj.transform.localPosition.x;
    originalWeatherUIPosX = weatherUIObj.transform.localPosition.x;
  }

  private void Start()
  {
    isLeftHand = GameManager.Instance.isLeftHand;
    Setup(isLeftHand);
  }

  private void Update()
  {
    if (isLeftHand != GameManager.Instance.isLeftHand)
    {
      isLeftHand = GameManager.Instance.isLeftHand;
      Setup(isLeftHand);
    }
  }

  /// <summary>
  /// Only the X component is changed, and Y and Z keep their current values.
  /// </summary>
  private void Setup(bool isLeft)
  {
    var localPosition = menuButtonObj.transform.localPosition;
    localPosition.x = isLeft ? -originalMenuButtonPosX : originalMenuButtonPosX;
    menuButtonObj.transform.localPosition = localPosition;

    localPosition = weatherUIObj.transform.localPosition;
    localPosition.x = isLeft ? -originalWeatherUIPosX : originalWeatherUIPosX;
    weatherUIObj.transform.localPosition = localPosition;
  }
}
