/*
 * Sets a headline's text and spreads its side decorations to fit the title. Half the title width
 * is taken off each side sprite's width and added to that sprite's outward offset.
 */
using UnityEngine;

public class DialogHeadLineController : MonoBehaviour
{
    [SerializeField]
    private UIShadowTextController titleLabel;

    [SerializeField]
    private tk2dSlicedSprite[] leftSprites;

    [SerializeField]
    private tk2dSlicedSprite[] rightSprites;

    public void SetText(string title)
    {
        UnityUtility.SetText(titleLabel, title);

        // Example: a 120-wide title gives 60, so left sprites move 60 left and right sprites move
        // 60 right, each becoming 60 narrower. The offsets apply to the current positions and
        // sizes.
        float werw = titleLabel.GetMeshDimensions.x / 2f;
        
        foreach (var leftSprite in leftSprites)
        {
            leftSprite.transform.AddLocalPositionX(-werw);
            var newDimensions = leftSprite.dimensions;
            newDimensions.x -= werw;
            leftSprite.dimensions = newDimensions;
        }

        foreach (var rightSprite in rightSprites)
        {
            rightSprite.transform.AddLocalPositionX(werw);
            var newDimensions = rightSprite.dimensions;
            newDimensions.x -= werw;
            rightSprite.dimensions = newDimensions;
        }
    }
}
