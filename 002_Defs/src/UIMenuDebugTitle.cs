using UnityEngine;

public class UIMenuDebugTitle : MonoBehaviour {
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Conditional on DEBUG, so calls to this method are dropped from builds without that symbol.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public void OnGUI()
    {
    }
}
