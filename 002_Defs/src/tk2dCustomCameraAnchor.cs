/*
 * Keeps this object's local position on an anchor point of the assigned tk2dCustomCamera, as given
 * by GameManager.GetAnchorPos, plus a fixed offset. The position is recomputed on Start and every
 * Update, keeping the current z. Nothing happens when GameManager has no instance or no camera is
 * assigned.
 */
using UnityEngine;

/// <summary>
/// Anchor for screen extents
/// </summary>
[AddComponentMenu("2D Toolkit/Camera/tk2dCameraAnchor"), ExecuteInEditMode]
public class tk2dCustomCameraAnchor : MonoBehaviour
{
    public enum Anchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeftOffset,
        MiddleCenterOffset,
        MiddleRightOffset,
    }

    public Anchor anchor;

    public tk2dCustomCamera tk2dCamera;

    public Vector2 offset = Vector2.zero;

    Transform __transform = null;

    /// <summary>
    /// Returns the transform of the gameObject this component is attached to
    /// </summary>
    Transform _transform {
        get {
            // Looks up transform once and reuses the cached reference.
            if( __transform == null ) {
                __transform = transform;
            }
            return __transform;
        }
    }

    void Start()
    {
        UpdateTransform();
    }

    void UpdateTransform()
    {
        if (GameManager.IsNullInstance) {
            return;
        }
        if (tk2dCamera != null)
        {
            Vector2 anchorPos = GameManager.Instance.GetAnchorPos( tk2dCamera, anchor );
            var newPosition = new Vector3(anchorPos.x + offset.x, anchorPos.y + offset.y, _transform.localPosition.z);

            Vector3 currentLocalPosition = _transform.localPosition;

            // Writes only when the position changed, avoiding a transform assignment every frame.
            if (currentLocalPosition != newPosition) {
                _transform.localPosition = newPosition;
            }
        }
    }

    /// <summary>
    /// Lets callers apply the anchor immediately instead of waiting for the next Update.
    /// </summary>
    public void ForceUpdateTransform()
    {
        UpdateTransform();
    }

    void Update()
    {
        UpdateTransform();
    }
}
