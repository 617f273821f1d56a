/*
 * Shows a row of sword icons over a unit and removes them one at a time. Build wraps each assigned
 * sprite in a DefenseIcon chosen for the unit's side, then hides the controller. Initialise turns
 * it on and shows the first count icons with staggered delays. Update drives each icon's pop
 * animation, and Decrement hides the last icon shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 左右のユニットアイコンの上にガードアイコン[剣]を表示.
/// </summary>
public class DefenseIconController : MonoBehaviour
{
    private static string TAG = "DefenseIconController";

    public GameObject[] icons;
    private int count;
    private List<DefenseIcon> DefenseIcons = new List<DefenseIcon>();

    class DefenseIcon
    {
        private tk2dCustomSprite sprite;
        private bool isAnimation;
        private float animationTimer;
        private float animationTime = 0.12f; // 120 ms

        public DefenseIcon(tk2dCustomSprite sprite, GameUtility.UnitStand stand)
        {
            this.sprite = sprite;
            string spriteName = UnityUtility.isPlayer(stand) ? "ico_sword_s02" : "ico_sword_s01"; // player&rival button icon
            sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
            sprite.gameObject.SetActive(false);
        }
        public void Show(Vector3 pos)
        {
            sprite.gameObject.SetActive(true);
            sprite.gameObject.transform.localPosition = pos; 
            animationTimer = 0;
            isAnimation = true;
        }
        /// <summary>
        /// The pop lasts 120 ms, and the scale follows sin from 0 to 180 degrees. It peaks at 1.4
        /// after 60 ms and is set back to exactly 1 when the time is up.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (!isAnimation) return;

            animationTimer += deltaTime;

            if (animationTimer < animationTime)
            {
                float degree = 180 * animationTimer / animationTime; // 180 degree for animation-time (sin 1 round)
                float sin = 1 * Mathf.Sin(degree * Mathf.Deg2Rad);
                float scale = Mathf.Lerp(1f, 1.4f, sin);
                sprite.scale = Vector3.one * scale;
            }
            else
            {
                sprite.scale = Vector3.one;
                animationTimer = 0;
                isAnimation = false;
            }
        }
        public void Hide()
        {
            sprite.gameObject.SetActive(false);
        }
    }

    public float AnimationTime { get { return 0.3f; } }

    /// <summary>
    /// ガードアイコンを制作して隠しておく.
    /// </summary>
    public void Build(GameUtility.UnitStand stand)
    {
        // Must run before Initialise, which only walks the DefenseIcons created here.
        int ci = 0;
        for (int i = 0; i < icons.Length; i++)
        {
            GameObject obj = icons[i];
            tk2dCustomSprite sp = obj.GetComponent<tk2dCustomSprite>();
            DefenseIcons.Add(new DefenseIcon(sp, stand));
            ci++;
        }
        this.gameObject.SetActive(false); // OFF
    }

    /// <summary>
    /// 各アイコンを個数分表示. 表示方法はgameObject.SetActiveで行う
    /// </summary>
    public void Initialise(int count)
    {
        if (count < 1) return;
        
        this.gameObject.SetActive(true); // ON

        this.count = count;
        float widthPx = 20f;
        // アイコンを個数分表示
        int ti = 0;
        for (int i = 0; i < DefenseIcons.Count; i++)
        {
            DefenseIcon di = DefenseIcons[i];
            if (ti < count)
            {
                // Icons are centred 20 px apart: for a count of 3, x is -20, 0 and 20. Each icon
                // appears 0.1 s after the one before it.
                Vector3 pos = new Vector3((-(count - 1) * 0.5f + ti) * widthPx, 0, 0);
                // The delays run as coroutines on this object, so they only advance while it stays
                // active.
                this.StartCoroutine(ShowIcon(di, pos, (0.1f) * ti));
            }
            ti++;
        }
    }
    private IEnumerator ShowIcon(DefenseIcon icon, Vector3 pos, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        icon.Show(pos);
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.deltaTime;
        for (int i = 0; i < DefenseIcons.Count; i++)
        {
            DefenseIcons[i].Update(deltaTime);
        }
    }

    /// <summary>
    /// 表示を1個減らす.
    /// </summary>
    public void Decrement()
    {
        // Needs count above 0. Pre-decrementing count makes the rightmost icon shown the one
        // hidden.
        DefenseIcon di = DefenseIcons[--count];
        // アイコンを1個を非活性化
        di.Hide();
    }
}
