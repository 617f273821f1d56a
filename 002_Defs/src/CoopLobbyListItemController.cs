/*
 * Fills one lobby list row from a lobby model with its name, waiting count and entry condition
 * text. A row whose model is not valid is dimmed by halving the color of every child sprite and
 * text mesh while keeping them opaque. ListModel exposes the model for whoever handles the row.
 */
using UnityEngine;

public class CoopLobbyListItemController : MonoBehaviour
{
  [SerializeField]
  private tk2dTextMesh titleLabel;
  [SerializeField]
  private UIShadowTextController conditionLabel;
  [SerializeField]
  private UIShadowTextController countLabel;
  private MpLobbyListModel listModel;

  public MpLobbyListModel ListModel
  {
    get
    {
      return this.listModel;
    }
  }

  public void Setup(MpLobbyListModel listModel_)
  {
    this.listModel = listModel_;
    UnityUtility.SetText(this.titleLabel, this.listModel.name);
    UnityUtility.SetText(this.countLabel, string.Format(StringUtility.Menu.Coop.LobbyListItemWaiting, (object) this.listModel.waitings));
    UnityUtility.SetText(this.conditionLabel, string.Format(StringUtility.Menu.Coop.Lobby.GetCondition((Defs.Coop.LobbyConditionType) this.listModel.limit_type, this.listModel.limit_number)));
    // Valid rows keep their original colors.
    if (this.listModel.IsValid)
      return;
    tk2dBaseSprite[] componentsInChildren1 = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
    for (int index = 0; index < componentsInChildren1.Length; ++index)
    {
      Color color = componentsInChildren1[index].color;
      // Multiplying a Color by 0.5 also halves alpha, so alpha is reset: (1, 0.8, 0.4, 0.6)
      // becomes (0.5, 0.4, 0.2, 1).
      color *= 0.5f;
      color.a = 1f;
      componentsInChildren1[index].color = color;
    }
    tk2dTextMesh[] componentsInChildren2 = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();
    for (int index = 0; index < componentsInChildren2.Length; ++index)
    {
      // Text meshes are dimmed the same way as sprites.
      Color color = componentsInChildren2[index].color;
      color *= 0.5f;
      color.a = 1f;
      componentsInChildren2[index].color = color;
    }
  }
}
