using UnityEngine;

/// <summary>
/// This script Shows the FPS and memory usage in the corner of the screen
/// and is useful for determining if your game is
/// running at optimal speed. Attach to an object with a tk2dTextMesh.
/// </summary>
public class tk2dFPS : MonoBehaviour
{
    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // timeLeft Left for current interval
    tk2dTextMesh text;

    public float updateInterval = 1f; // 计算平均FPS的间隔

    void Awake() {
        text = gameObject.GetComponent<tk2dTextMesh>();
    }

    void Start()
    {
        if (!DebugManager.Instance.EnableGameParts) {
            UnityUtility.Deactive(gameObject);
            return;
        }
        if (!text) {
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    void Update()
    {
        // This is checked every frame as well, so turning debug parts off later hides the overlay.
        if (!DebugManager.Instance.EnableGameParts) {
            UnityUtility.Deactive(gameObject);
            return;
        }
        timeleft -= Time.deltaTime;
        // Each frame adds its own rate scaled by timeScale, and the sum is divided by the frame
        // count. For example, three frames of 0.02 s at timeScale 1 add 150, which shows as 50.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            string raw = string.Format("{0:f2}", (accum / frames));
            text.text = "FPS:" + raw + "\n";

            //当前内存
            text.text += "Use Memory:" + UnityEngine.Profiling.Profiler.usedHeapSize / 1048576f + "MB\n";
            // systemMemorySize is already in megabytes, so unlike the heap size it is not divided.
            text.text += "AllMemorySize" + SystemInfo.systemMemorySize + "MB\n";

            text.Commit();
            UnityUtility.Active(text.gameObject);
            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }
}
