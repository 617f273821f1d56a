/*
 * Shows an integer as a row of tk2d digit sprites, one per element of fonts, and updates the
 * matching shadow sprites when they are present.
 */
using UnityEngine;

/// <summary>
/// UI上の数字を操作するクラス.
/// </summary>
public class UINumberSpriteController : MonoBehaviour
{
    // 桁
    [SerializeField]
    tk2dSprite[] fonts;

    [SerializeField]
    tk2dSprite[] shadowfonts;

    // 表示するフォーマット
    public string format;

    // スプライト数値
    int number = 0;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
    
    // 数値
    public int Number
    {
        get { return number; }
        set
        {
            // Assigning the current value, including 0 before any other value, leaves the sprites
            // unchanged.
            if (number == value)
            {
                return;
            }

            number = value;
            if (fonts == null)
            {
                return;
            }

            // fonts[0] is the ones digit. Example: for number 345 and i = 1, 345 % 100 = 45 and 45
            // / 10 = 4, and format turns 4 into the sprite name.
            for (int i = 0; i < fonts.Length; ++i)
            {
                int deg = (int)Mathf.Pow(10.0f, (float)(i + 1));
                int mod = number % deg;
                int div = (int)Mathf.Pow(10.0f, (float)i);

                int result = mod / div;

                string formatedNumber = string.Format(format, result);
                fonts[i].SetSprite(formatedNumber);
                if(shadowfonts == null
                    || shadowfonts[i] == null)
                {
                    continue;
                }
                shadowfonts[i].SetSprite(formatedNumber);
            }
        }
    }
}
