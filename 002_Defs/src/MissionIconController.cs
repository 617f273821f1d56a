/*
 * Checks user data about once a second and shows one sprite when no achieved mission is waiting to
 * be received and another when any is.
 */
using UnityEngine;

public class MissionIconController : MonoBehaviour 
{ 
    private tk2dSprite sprite;

    /// <summary>
    /// Starts at zero, so the first frame with user data available refreshes the icon right away.
    /// </summary>
    private float updateTimer = 0f;// 更新タイマー
    private readonly float updateTime = 1.0f;// 更新に掛ける時間

    void Awake()
    {
        sprite = gameObject.GetComponent<tk2dSprite>();
    }

    void Update()
    {
        UserManager userData = UserManager.InstanceAsIs;
        // The timer does not advance while user data is unavailable.
        if (userData == null)
        {
            return ;
        }

        updateTimer -= Time.deltaTime;

        if (updateTimer < 0f)
        {
            if (userData.AchievedMissionWithoutReceivedCount == 0)
            {
                sprite.spriteId = sprite.GetSpriteIdByName("mg_mission01");
            }
            else
            {
                sprite.spriteId = sprite.GetSpriteIdByName("mg_mission02");
            }

            updateTimer = updateTime;
        }
    }
}
