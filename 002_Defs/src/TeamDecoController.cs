/*
 * Tints a set of sliced decoration sprites, and optionally a set of line sprites, with the colours
 * GameUtility gives for a deck index. Awake resolves the sprites from the serialized objects.
 * RefreshDeck(int) applies the colours. If nothing has set a deck index before Start, Start falls
 * back to the parameterless RefreshDeck.
 */
using UnityEngine;

// <summary>
// TeamDecoController.
// </summary>
public class TeamDecoController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] decoSpriteObjs;
    private tk2dSlicedSprite[] decoSprites;
    [SerializeField]
    private GameObject[] decoLineObjs;
    private tk2dSlicedSprite[] decoLines;

    /// <summary>
    /// -1 marks that no deck index has been applied yet; Start checks for this value.
    /// </summary>
    private int deckIndex = -1;

    public void RefreshDeck(int deckIndex_)
    {
        this.deckIndex = deckIndex_;

        foreach (var deco in this.decoSprites)
        {
            var deckColor = GameUtility.GetDeckColor(this.deckIndex);
            // Only red, green and blue are replaced; each sprite keeps its own alpha.
            deco.color = new Color(deckColor.r, deckColor.g, deckColor.b, deco.color.a);
        }
        // decoLines stays null when no line objects are serialized, so this guard skips the line
        // tint in that case.
        if (this.decoLines != null)
        {
            foreach (var line in this.decoLines)
            {
                var deckLineColor = GameUtility.GetDeckLineColor(this.deckIndex);
                line.color = new Color(deckLineColor.r, deckLineColor.g, deckLineColor.b, line.color.a);
            }
        }
    }

    // デッキ画面がないメニューでセットされているデッキ番目が入手できないため、とりあえずデフォルトデッキ番目で赤Verが表示されるようにしている。
    // 関数名非推奨： RefreshDeckを使用してください。
    public void RefreshDeck()
    {
        // In GVM deck editing the index is forced to 0; otherwise the user's active deck index is
        // used.
        int deckIndex = MenuManager.Instance.IsGvmDeckEdit ? 0 : UserManager.Instance.User.Deck.ActiveDeckIndex;
        this.RefreshDeck(deckIndex);
    }

    private void Awake()
    {
        this.decoSprites = new tk2dSlicedSprite[this.decoSpriteObjs.Length];

        for (var i = 0; i < this.decoSprites.Length; ++i)
        {
            this.decoSprites[i] = this.decoSpriteObjs[i].GetComponent<tk2dSlicedSprite>();
        }

        // The line array is only created when at least one line object exists, which leaves it
        // null for RefreshDeck to skip.
        if (0 < this.decoLineObjs.Length)
        {
            this.decoLines = new tk2dSlicedSprite[this.decoLineObjs.Length];
            for (var i = 0; i < this.decoLines.Length; ++i)
            {
                this.decoLines[i] = this.decoLineObjs[i].GetComponent<tk2dSlicedSprite>();
            }
        }
    }

    private void Start()
    {
        // A RefreshDeck(int) call made before Start sets deckIndex away from -1, so that explicit
        // choice is kept and the default is not applied over it.
        if (this.deckIndex == -1)
        {
            this.RefreshDeck();
        }
    }
}
