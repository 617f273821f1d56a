/*
 * One cell of the formation editor, showing a unit icon with attack arrows, a level label, a
 * selection frame and a crown or member mark. Its state is held in GameObject active flags:
 * Disabled means the icon is inactive and Selected means the frame is active. Disabling a cell
 * hides its frame as well, so it then reads as not selected.
 */
using UnityEngine;

public class FormationUnitCellController : MonoBehaviour
{
    private static readonly string TAG = "FormationUnitCellController";
    public GameObject battleIconObj;
    private AttackArrowsController attackArrows;
    public GameObject labelObj;
    private tk2dTextMesh label;
    public GameObject selectedObj;
    private tk2dSlicedSprite selected;
    public GameObject leaderMarkObj;
    private tk2dSprite leaderMark;
    /// <summary>
    /// Position number that the editor's Swap passes to GameUtility.SwapFormation.
    /// </summary>
    public int index;

    public bool Disabled
    {
        get
        {
            return !battleIconObj.activeSelf;
        }

        set
        {
            battleIconObj.SetActive(!value);
            selectedObj.SetActive(!value);
        }
    }

    public bool Selected
    {
        get
        {
            return selectedObj.activeSelf;
        }

        set
        {
            selectedObj.SetActive(value);
        }
    }

    /// <summary>
    /// The leader and friend marks share one sprite object and differ only in sprite name. The
    /// setter swaps the sprite even when hiding it, and whichever mark is set last wins.
    /// </summary>
    public bool LeaderMark
    {
        get
        {
            return leaderMarkObj.activeSelf;
        }

        set
        {
            leaderMarkObj.SetActive(value);
            leaderMark.spriteId = leaderMark.GetSpriteIdByName("ico_crown01");
        }
    }

    public bool FriendMark
    {
        get
        {
            return leaderMarkObj.activeSelf;
        }

        set
        {
            leaderMarkObj.SetActive(value);
            leaderMark.spriteId = leaderMark.GetSpriteIdByName("ico_member");
        }
    }

    void Awake()
    {
        attackArrows = gameObject.GetComponentInChildren<AttackArrowsController>();
        label = labelObj.GetComponent<tk2dTextMesh>();
        selected = selectedObj.GetComponent<tk2dSlicedSprite>();
        leaderMark = leaderMarkObj.GetComponent<tk2dSprite>();
    }

    void Start()
    {

    }

    public void Setup(UnitModel unitModel, bool isLeader, bool isFriend)
    {
        attackArrows.Setup(unitModel);

        // ラベルセット
        label.text = GameUtility.GetUnitLabel(SortUtility.SortType.Lv, unitModel);
        label.Commit();

        Selected = false;
        LeaderMark = isLeader;
        // FriendMark is applied after LeaderMark, so a friend cell shows the member sprite. A
        // non-friend cell keeps what LeaderMark set.
        if (isFriend)
        {
            FriendMark = true;
        }
    }

    public void OnSelect()
    {
        Selected = true;
        SetAlpha(1.0f);
    }
    public void OnUnselect()
    {
        Selected = false;
    }
    /// <summary>
    /// Only the selection frame's alpha changes; the icon is untouched.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        var c = selected.color;
        c.a = alpha;
        selected.color = c;
    }
}
