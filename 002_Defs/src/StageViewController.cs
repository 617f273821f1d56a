/*
 * Assigns the Top, Left, Right and Bottom sprites from a sprite collection, choosing each sprite
 * by a stage id.
 */
using UnityEngine;

public class StageViewController : MonoBehaviour {

    public GameObject Top;
    private tk2dSprite topSprite;

    public GameObject Left;
    private tk2dSprite leftSprite;

    public GameObject Right;
    private tk2dSprite rightSprite;

    public GameObject Bottom;
    private tk2dSprite bottmSprite;

	// Use this for initialization
	void Awake () {
        // Awake must run before Build, which relies on these cached components.
        topSprite = Top.GetComponent<tk2dSprite>();
        leftSprite = Left.GetComponent<tk2dSprite>();
        rightSprite = Right.GetComponent<tk2dSprite>();
        bottmSprite = Bottom.GetComponent<tk2dSprite>();
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void Build(int sid,tk2dSpriteCollectionData data) {
        // Names use a three-digit id, so sid 7 gives st007_t for the top and st007_b for the other
        // three sides.
        topSprite.SetSprite(data,string.Format("st{0:D3}_t",sid));
        leftSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
        rightSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
        bottmSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
    }
}
