/*
 * First page of the menu debug window. OnEnable runs Load each time the page is shown, and
 * OnDebWinEveryTime returns at once while isLoading is true, so values applied during Load are not
 * handled as user input.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIMenuDebugPage1Controller : UIMenuDebugPageController {
    GameMainController gameMain = null;

    private bool    isLoading = false;
    [SerializeField]
    private Toggle debWinEveryTimeToggle;
    [SerializeField]
    private Text   txtFontSize;



    private void OnEnable()
    {
        Load();
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    void Load()
    {
        isLoading = true;
        isLoading = false;
    }

    public void OnDebWinEveryTime(UISliderController slider)
    {
        if (isLoading){ return; }
    }

    public void OnDebWinFontSizeUp()
    {
    }

    public void OnDebWinFontSizeDown()
    {
    }


}
