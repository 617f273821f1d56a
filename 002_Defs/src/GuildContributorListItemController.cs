/*
 * One row of a guild contributor ranking, in four flavours: max damage, total damage, challenge
 * count and helpful count. Each Setup method keeps its model for the matching getter, fills a
 * shared user info panel, switches the title and number-base sprites, and writes the model's
 * number into a label. The challenge and helpful flavours turn on countObj and shift the label to
 * the left, while the damage flavours hide it. Awake must run before any Setup, because it caches
 * the label's text mesh.
 */
using UnityEngine;

public class GuildContributorListItemController : MonoBehaviour
{
    /// <summary>
    /// Local x of the number label when countObj is hidden; the 176 value is used when countObj is
    /// shown, moving the label 24 units left.
    /// </summary>
    static readonly float NUMBER_LABEL_POS_X_WITHOUT_COUNT = 200f;
    static readonly float NUMBER_LABEL_POS_X_WITH_COUNT = 176f;

    [SerializeField]
    tk2dSprite titleSprite;

    [SerializeField]
    GameObject no1Obj;

    [SerializeField]
    tk2dSlicedSprite numberBaseSprite;

    [SerializeField]
    GameObject numberLabelObj;
    tk2dTextMesh numberLabel;

    [SerializeField]
    GameObject countObj;

    [SerializeField]
    GameObject userInfoPanelAnchor;

    /// <summary>
    /// Each Setup call sets only its own model field and clears none of the others.
    /// </summary>
    GvmMaxDamageUserModel mDamageUser;
    GvmTotalDamageUserModel tDamageUser;
    GvmChallengeUserModel mChallengeUser;
    GvmHelpfulUserModel mUsedUser;

    public GvmMaxDamageUserModel MaxDamageUser
    {
        get { return mDamageUser; }
    }
    public GvmTotalDamageUserModel TotalDamageUser
    {
        get { return tDamageUser; }
    }
    public GvmChallengeUserModel ChallengeUser
    {
        get { return mChallengeUser; }
    }
    public GvmHelpfulUserModel HelpfulUser
    {
        get { return mUsedUser; }
    }

    /// <summary>
    /// Write-only; shows or hides no1Obj.
    /// </summary>
    public bool No1
    {
        set { no1Obj.SetActive(value); }
    }

    UserInfoPanelController userInfoPanel;

    void Awake()
    {
        numberLabel = numberLabelObj.GetComponent<tk2dTextMesh>();
    }

    void SetupUserInfoPanel(GvmUserModel model)
    {
        // The panel is created under userInfoPanelAnchor and moved onto this row's layer on the
        // first Setup only; later Setup calls just refill it.
        if (userInfoPanel == null)
        {
            GameObject panel = MenuFactory.Instance.CreateUserInfoPanel(false);
            GameUtility.ChangeLayersRecursively(panel, gameObject.layer);
            panel.transform.parent = userInfoPanelAnchor.transform;
            panel.transform.localPosition = Vector3.zero;
            userInfoPanel = panel.GetComponent<UserInfoPanelController>();
        }
        userInfoPanel.Setup(model);
    }

    public void ShowPoints()
    {
        // userInfoPanel exists only after a Setup call, so ShowPoints and ShowAchievements must
        // come after one.
        userInfoPanel.ShowPoints();
    }

    public void ShowAchievements()
    {
        userInfoPanel.ShowAchievements();
    }

    public void SetupMaxDamage(GvmMaxDamageUserModel member)
    {
        mDamageUser = member;
        SetupUserInfoPanel(member);
        titleSprite.spriteId = titleSprite.GetSpriteIdByName("mbg_rogo02");
        numberBaseSprite.spriteId = numberBaseSprite.GetSpriteIdByName("mbg_no1base01");
        countObj.SetActive(false);
        var pos = numberLabelObj.transform.localPosition;
        pos.x = NUMBER_LABEL_POS_X_WITHOUT_COUNT;
        numberLabelObj.transform.localPosition = pos;
        numberLabel.text = member.maxDamage.ToString();
        // Commit applies the changed text to the tk2d text mesh.
        numberLabel.Commit();
    }

    public void SetupTotalDamage(GvmTotalDamageUserModel member)
    {
        tDamageUser = member;
        SetupUserInfoPanel(member);
        titleSprite.spriteId = titleSprite.GetSpriteIdByName("mbg_rogo03");
        numberBaseSprite.spriteId = numberBaseSprite.GetSpriteIdByName("mbg_no1base02");
        countObj.SetActive(false);
        var pos = numberLabelObj.transform.localPosition;
        pos.x = NUMBER_LABEL_POS_X_WITHOUT_COUNT;
        numberLabelObj.transform.localPosition = pos;
        numberLabel.text = member.totDamage.ToString();
        numberLabel.Commit();
    }

    public void SetupChallenge(GvmChallengeUserModel member)
    {
        mChallengeUser = member;
        SetupUserInfoPanel(member);
        titleSprite.spriteId = titleSprite.GetSpriteIdByName("mbg_rogo04");
        numberBaseSprite.spriteId = numberBaseSprite.GetSpriteIdByName("mbg_no1base03");
        countObj.SetActive(true);
        var pos = numberLabelObj.transform.localPosition;
        pos.x = NUMBER_LABEL_POS_X_WITH_COUNT;
        numberLabelObj.transform.localPosition = pos;
        numberLabel.text = member.mChallenge.ToString();
        numberLabel.Commit();
    }

    public void SetupHelpful(GvmHelpfulUserModel member)
    {
        mUsedUser = member;
        SetupUserInfoPanel(member);
        titleSprite.spriteId = titleSprite.GetSpriteIdByName("mbg_rogo05");
        numberBaseSprite.spriteId = numberBaseSprite.GetSpriteIdByName("mbg_no1base04");
        countObj.SetActive(true);
        var pos = numberLabelObj.transform.localPosition;
        pos.x = NUMBER_LABEL_POS_X_WITH_COUNT;
        numberLabelObj.transform.localPosition = pos;
        numberLabel.text = member.mUsed.ToString();
        numberLabel.Commit();
    }
}
