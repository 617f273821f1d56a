/*
 * Game debug page that adds only a serialized Text for log output to its base page class.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameDebugLogController : UIGameDebugPageController
{
    [SerializeField]
    private Text logText;
}
