/*
 * Sets the board's title and explanation, then resizes the sliced background to fit the
 * explanation text.
 */
using UnityEngine;

public class NoteBoardController : MonoBehaviour
{
  [SerializeField] tk2dSlicedSprite sprite;
  [SerializeField] UIShadowTextController title;
  [SerializeField] tk2dTextMesh explain;

  private const int BOARD_WIDTH = 578;
  private const int TITLE_HEIGHT = 45;
  private const int MARGIN = 25;

  void Awake()
  {
  }

  public void SetText(string titleText, string explainText)
  {
    this.title.Text = titleText;
    this.explain.text = explainText;
    this.explain.Commit();
    Resize();
  }

  void Resize()
  {
    var size = this.explain.GetEstimatedMeshBoundsForString(this.explain.text).size;
    var h = size.y;
    // Height is 25 + 45 plus the estimated text height, and width is fixed at 578; a text 100
    // units tall gives 170.
    sprite.dimensions = new Vector2(BOARD_WIDTH, MARGIN + TITLE_HEIGHT + h);
  }
}
