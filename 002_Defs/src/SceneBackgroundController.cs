/*
 * Fades the tk2d sprites and text meshes under the background object after StartFadeOut is called,
 * then runs the stored callback once. SetUp points the anchor child at the camera it should
 * follow.
 */
using UnityEngine;

public class SceneBackgroundController : MonoBehaviour
{
    public GameObject Anchor;
    public float fadeOutTime = 0.3f;
    private bool mIsClosing;
    private float mElapsedTime = 0.0f;
    private System.Action mSceneHandle;
    private tk2dBaseSprite[] sprites;
    private tk2dTextMesh[] texts;

    public void SetUp(tk2dCustomCamera tk2dCamera)
    {
        tk2dCustomCameraAnchor anchor = Anchor.GetComponent<tk2dCustomCameraAnchor>();
        anchor.tk2dCamera = tk2dCamera;
    }

    // Update is called once per frame
    void Update()
    {
        if (!mIsClosing)
        {
            return;
        }

        // The callback fires on the first frame after the elapsed time passes fadeOutTime.
        // mIsClosing stays true, so later frames just return here.
        if (fadeOutTime < mElapsedTime)
        {
            if (mSceneHandle != null)
            {
                if (mSceneHandle != null)
                {
                    mSceneHandle();
                }
                mSceneHandle = null;
            }
            return;
        }

        mElapsedTime += Time.deltaTime;
        // Alpha falls linearly; with a 0.3 s fade and 0.15 s elapsed it is 0.5. It multiplies each
        // element's current alpha instead of replacing it, so the reductions compound frame after
        // frame.
        float alpha = 1.0f - mElapsedTime / fadeOutTime;
        if (alpha < 0)
        {
            alpha = 0;
        }

        foreach (tk2dBaseSprite sprite in sprites)
        {
            Color color = sprite.color;
            sprite.color = new Color(color.r, color.g, color.b, color.a * alpha);
        }
        foreach (tk2dTextMesh textMesh in texts)
        {
            Color color = textMesh.color;
            textMesh.color = new Color(color.r, color.g, color.b, color.a * alpha);
            textMesh.Commit();
        }
    }

    public void StartFadeOut(System.Action handle ,bool stopMusic)
    {
        if (stopMusic)
        {
            SoundManager.Instance.StopMusic(fadeOutTime);
        }

        // Children are collected once, at the start of the fade, so objects added later are not
        // faded.
        sprites = GetComponentsInChildren<tk2dBaseSprite>();
        texts = GetComponentsInChildren<tk2dTextMesh>();
        mSceneHandle = handle;
        mIsClosing = true;
    }
}
