/*
 * Shows the guild's AP as a row of pip objects. Awake caches each pip's sprite and hides every
 * pip, Start takes the GuildManager singleton, and each frame Update shows one pip per AP point
 * and picks its sprite.
 */
using UnityEngine;

public class ApGaugeController : MonoBehaviour
{
    public GameObject[] apObjs;
    tk2dSprite[] apSprites;

    GuildManager guildManager;

    void Awake()
    {
        apSprites = new tk2dSprite[apObjs.Length];
        for (int i = 0; i < apSprites.Length; ++i)
        {
            apSprites[i] = apObjs[i].GetComponent<tk2dSprite>();
            UnityUtility.Deactive(apObjs[i]);
        }
    }

    void Start()
    {
        guildManager = GuildManager.Instance;
    }

    void Update()
    {
        if (guildManager == null)
        {
            return;
        }

        int ap = guildManager.GetAp();
        int apPur = guildManager.GetApPur();
        for (int i = 0; i < apObjs.Length; ++i)
        {
            if (ap <= i)
            {
                apObjs[i].SetActive(false);
            }
            else
            {
                apObjs[i].SetActive(true);
                // With ap 5 and apPur 2, pips 0–2 get GetAp(true) and pips 3–4 get GetAp(false);
                // pips 5 and up stay hidden.
                apSprites[i].SetSprite(SpriteNameHelper.GetAp(i < (ap - apPur)));
            }
        }
    }
}
