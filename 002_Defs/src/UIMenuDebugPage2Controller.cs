/*
 * Second page of the menu debug window. Start looks up the GameMainController. While the page is
 * active, Update keeps UI touch locked but forces Time.timeScale back to 1 each frame, so game
 * time runs even though the window paused it on open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuDebugPage2Controller : UIMenuDebugPageController {
    GameMainController gameMain = null;

    private bool isLoading = false;

    private void OnEnable()
    {
        Load();
    }

    // Use this for initialization
    void Start () {
        gameMain = FindObjectOfType<GameMainController>();
    }

    // Update is called once per frame
    void Update () {
        UITouchController.FullLock = true;
        Time.timeScale = 1;
    }

    void Load()
    {
        isLoading = true;
        isLoading = false;
    }

}
