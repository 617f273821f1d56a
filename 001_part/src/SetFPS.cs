/*
 * Applies the fps field, 60 by default, as Unity's global target frame rate on Awake.
 */
using System;
using UnityEngine;

[Serializable]
public partial class SetFPS : MonoBehaviour
{
    public float fps;
    public SetFPS() => fps = 60f;
    /// <summary>
    /// The cast truncates, so 59.9 becomes 59.
    /// </summary>
    public virtual void Awake() => Application.targetFrameRate = (int)fps;
    public virtual void Start() {}
    public virtual void Update() {}
    public virtual void Main() {}
}
