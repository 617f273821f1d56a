/*
 * Animates a fire by cycling through three sprite frames about every third of a second, and scales
 * a light object to match each frame.
 */
using UnityEngine;

public class GuildFireController : MonoBehaviour
{
    public GameObject fireSpriteObj;
    tk2dSprite fireSprite;

    public GameObject lightSpriteObj;

    float counter;
    int seq;

    string[] fireSpriteNames = new string[]{"mbg_guild02", "mbg_guild03", "mbg_guild04"};
    float[] lightScale = new float[]{0.9f, 0.75f, 0.85f};

    void Awake()
    {
        fireSprite = fireSpriteObj.GetComponent<tk2dSprite>();
    }

    void Start()
    {
        ChangeSequence(0);
    }

    void Update()
    {
        counter += Time.deltaTime;

        // counter is reset to zero rather than reduced, so the time past 0.333 s in that frame is
        // dropped.
        if (0.333f < counter)
        {
            ChangeSequence((seq + 1) % 3);
            counter = 0f;
        }
    }

    void ChangeSequence(int _seq)
    {
        seq = _seq;

        fireSprite.spriteId = fireSprite.GetSpriteIdByName(fireSpriteNames[seq]);

        lightSpriteObj.transform.localScale = new Vector3(lightScale[seq], lightScale[seq], 1f);
    }
}
