/*
 * Shows a magic-square sprite that appears and fades out, with a sound effect. Setup stores the
 * object holding the sprite collection and audio source, shows the root and schedules
 * StartAnimation. StartAnimation plays the clip, sets the sprite at alpha 0 and installs
 * ShootAnimation. Update then runs ShootAnimation each frame until it removes itself after
 * FadeTime.
 */
using UnityEngine;

public class SkillCustmHomingMagicSquareController : MonoBehaviour
{
	private System.Action updateAction;
    private GameObject objSpCollectAndSe;
	private float FadeTime = 0.6f;
    public GameObject objRoot;

    public GameObject objMagicSquare;
    private tk2dCustomSprite spMagicSquare;

    private bool isAnimation = false;
    private float totalTimer = 0;

    protected int id;
    protected int aid;

    //------------------------------------------------
    //  Monobehaviour
    //------------------------------------------------
    void Awake()
    {
        if (objMagicSquare != null) { spMagicSquare = objMagicSquare.GetComponent<tk2dCustomSprite>(); }
    }

    public void Setup(GameObject objSpCollectAndSe, int assetId, float delayTime)
    {
        this.objSpCollectAndSe = objSpCollectAndSe;
        this.aid = assetId;
        UnityUtility.Active(objRoot);

        // Invoke finds StartAnimation by name after delayTime seconds, so renaming that method
        // breaks the start.
        Invoke("StartAnimation", delayTime);
    }

    private void StartAnimation()
    {
        isAnimation = true;
        totalTimer = 0;
        // This is set before the early returns, so the fade runs even when no collection is found.
        updateAction = new System.Action(ShootAnimation);

        if (spMagicSquare == null) { spMagicSquare = objMagicSquare.GetComponent<tk2dCustomSprite>(); }
        if (objSpCollectAndSe == null) { return; }
        tk2dSpriteCollectionData collectData = objSpCollectAndSe.GetComponent<tk2dSpriteCollectionData>();
        if (collectData == null) { return; }

		// 音再生
		AudioSource seSrc = objSpCollectAndSe.GetComponent<AudioSource>();
		// The sound plays only when the holder also has sprite collection data, because the
		// returns above come first.
		if( seSrc != null && seSrc.clip != null )
		{
            SoundManager.Instance.PlayOneShot(seSrc.clip);
		}

		spMagicSquare.SetSprite(
			collectData,
			collectData.GetSpriteIdByName("co007_het_ms"));

        spMagicSquare.color = new Color(0.682352948f, 0.341176480f, 1, 0);
    }

    void Update()
    {
		if( updateAction != null ){ updateAction(); }
	}

	private void ShootAnimation()
	{
        if (!isAnimation) { return; }
        totalTimer += Time.deltaTime;

        // One FadeTime covers half a cosine period: alpha is near 1 on the first frame, 0 at 0.3
        // s, and cos(π) = −1 at 0.6 s.
        float remainingTime = totalTimer / FadeTime * 180f * Mathf.Deg2Rad;
        float value = Mathf.Cos(remainingTime);
        // After 0.6 s, alpha is forced to 0 and the per-frame action is removed, which ends the
        // updates.
        if (totalTimer > FadeTime)
        {
            value = 0;
            updateAction = null;
        }
        if (value >= 1) { value = 1f; }

        spMagicSquare.color = new Color(0.682352948f, 0.341176480f, 1, value);
	}

    void Dispose()
    {
        objSpCollectAndSe = null;
        // Unlike the homing controller, no finish callback runs here; clearing the action and
        // hiding the root is all.
        updateAction = null;
        UnityUtility.Deactive(objRoot);
    }
}
