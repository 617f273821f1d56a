using UnityEngine;

// <summary>
// TechnicalConditionController.
// </summary>
public class TechnicalConditionController : MonoBehaviour
{
    /// <summary>
    /// The maximum turn label.
    /// </summary>
    [SerializeField]
    protected tk2dTextMesh turnLimitLabel;

    /// <summary>
    /// Condition text.
    /// </summary>
    [SerializeField]
    protected TechnicalConditionTextController conditionText;

    /// <summary>
    /// The stamina.
    /// </summary>
    [SerializeField]
    protected tk2dTextMesh stamina;

    /// <summary>
    /// The area.
    /// </summary>
    [SerializeField]
    protected tk2dTextMesh area;

    /// <summary>
    /// ダンジョンマスターデータ.
    /// </summary>
    private DungeonMasterModel dungeonMasterModel;

    /// <summary>
    /// 階層マスターデータ.
    /// </summary>
    private FloorMasterModel floorMasterModel;

    /// <summary>
    /// 前回のスタミナ消費量保持用.
    /// </summary>
    private int old_staCurrent = -1;

    /// <summary>
    /// Setup.
    /// </summary>
    /// <param name="_dungeonMasterModel">Dungeon master model.</param>
    /// <param name="_floorMasterModel">Floor master model.</param>
    public void Setup(DungeonMasterModel _dungeonMasterModel, FloorMasterModel _floorMasterModel)
    {
        dungeonMasterModel = _dungeonMasterModel;
        floorMasterModel = _floorMasterModel;
        // Resetting to -1 makes the next SetStamina call always redraw the label, even if the
        // value is unchanged, after the floor changes.
        old_staCurrent = -1;

        if (floorMasterModel.HasAreaTurn)
        {
            // Floors with area turns show "???" in place of a fixed turn limit.
            turnLimitLabel.text = "???";
        }
        else
        {
            this.turnLimitLabel.text = UnityUtility.NumString(this.floorMasterModel.maxTurn);
        }
        turnLimitLabel.Commit();

        conditionText.Setup(dungeonMasterModel, floorMasterModel);

        MenuUtility.SetAreaLabel(area, _floorMasterModel.areaCnt);
    }

    /// <summary>
    /// Sets the stamina.
    /// </summary>
    /// <param name="staCurrent">Sta current.</param>
    /// <param name="staOriginal">Sta original.</param>
    public void SetStamina(int staCurrent, int staOriginal)
    {
        // The label is only rebuilt when the current stamina changes. A change in staOriginal
        // alone does not trigger a redraw.
        if (old_staCurrent == staCurrent)
        {
            return;
        }
        old_staCurrent = staCurrent;

        MenuUtility.SetStaminaLabel(stamina, staCurrent, staOriginal);
    }
}
