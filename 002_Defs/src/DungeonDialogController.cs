/*
 * Shows a dungeon's animated stage icon between optional top and bottom texts, with either yes and
 * no buttons or a single yes button. SetupYesNo or SetupYes stores the dungeon id and texts. Start
 * then loads the dungeon master data, starts the icon animation and grows the dialog by the
 * margins and text heights, so a Setup call must come before Start. Awake caches the background
 * renderer and elastic controller and subscribes ShowedView, which OnDestroy unsubscribes.
 */
using UnityEngine;

public class DungeonDialogController : UIDialogViewController
{
    private const float TopMargine = 15f;
    private const float CenterMargine = 5f;
    private const float BottomMargine = 15f;

    [SerializeField]
    private GameObject bgSpriteObj;

    [SerializeField]
    private GameObject windowSpriteObj;

    [SerializeField]
    private GameObject dungeonRoot;
    private tk2dSpriteAnimator dungeonIconAnim;
    private Renderer dungeonBgRenderer;

    [SerializeField]
    private GameObject noSpriteObj;

    [SerializeField]
    private GameObject yesSpriteObj;

    [SerializeField]
    private tk2dTextMesh titleLabel;

    [SerializeField]
    private tk2dTextMesh topLabel;

    [SerializeField]
    private tk2dTextMesh bottomLabel;

    [SerializeField]
    private tk2dTextMesh buttonYesLabel;

    [SerializeField]
    private tk2dTextMesh buttonNoLabel;



    private int dungeonId;
    private string topText;
    private string bottomText;
    private DungeonMasterModel dungeonModel;
    private UIElasticController elasticCtr;


    /// <summary>
    /// The animator is found only in InitDungeonIconAnim, so before Start these enable and disable
    /// hooks do nothing.
    /// </summary>
    void OnDisable()
    {
        if (this.dungeonIconAnim != null)
        {
            this.dungeonIconAnim.Stop();
        }
    }

    void OnEnable()
    {
        if (this.dungeonIconAnim != null)
        {
            this.dungeonIconAnim.Play();
        }
    }

    void OnDestroy()
    {
        this.ShowedEvent -= this.ShowedView;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    virtual protected void Awake()
    {
        this.dungeonBgRenderer = this.dungeonRoot.GetComponent<Renderer>();

        this.elasticCtr = GetComponent<UIElasticController>();

        this.ShowedEvent += this.ShowedView;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    override protected void Start()
    {
        base.Start();

        this.dungeonModel = MasterManager.Instance.GetDungeon(dungeonId, false);

        // The top margin grows the dialog and pushes both the top label and the icon down by the
        // same 15.
        this.elasticCtr.AddY(TopMargine);

        topLabel.transform.AddLocalPositionY(-TopMargine);
        dungeonRoot.transform.AddLocalPositionY(-TopMargine);

        if (!string.IsNullOrEmpty(topText))
        {
            UnityUtility.SetText(topLabel, topText);

            // The top text height also pushes the icon down below the text. With a 40-high top
            // text, the icon ends 55 below where it started.
            float addMaxTop = Mathf.Abs(topLabel.GetCustomMeshDimensionsForString(this.topLabel.text).y);
            this.elasticCtr.AddY(addMaxTop);
            this.dungeonRoot.transform.AddLocalPositionY(-addMaxTop);
        }

        this.InitDungeonIconAnim();

        // Example: with no texts the dialog grows by 15 + 5 + 15 = 35, and any text heights are
        // added on top of that.
        this.elasticCtr.AddY(CenterMargine);
        this.elasticCtr.AddY(BottomMargine);
        // The bottom label moves up by the bottom margin.
        bottomLabel.transform.AddLocalPositionY(BottomMargine);

        if (!string.IsNullOrEmpty(bottomText))
        {
            UnityUtility.SetText(bottomLabel, this.bottomText);

            float addMaxBottom = Mathf.Abs(this.bottomLabel.GetCustomMeshDimensionsForString(this.bottomLabel.text).y);
            this.elasticCtr.AddY(addMaxBottom);
        }

    }

	public void SetupYesNo(int dungeonId_, string titleText, string topText_, string bottomText_, string yesText, string noText)
	{
		this.dungeonId = dungeonId_;
		this.topText = topText_;
		this.bottomText = bottomText_;

		UnityUtility.SetText(this.titleLabel, titleText);
		this.SetupButtonYesNo(yesText, noText);
	}

    public void SetupYes(int dungeonId_, string titleText, string topText_, string bottomText_, string yesText, bool isReward)
    {
        this.dungeonId = dungeonId_;
        this.topText = topText_;
        this.bottomText = bottomText_;

        UnityUtility.SetText(this.titleLabel, titleText);
        this.SetupButtonYesOnly(yesText);

        // Reward mode turns on the renderer that Awake cached from dungeonRoot; nothing here turns
        // it off again.
        if (isReward)
        {
            this.dungeonBgRenderer.enabled = true;
        }
    }

    private void ShowedView(UIDialogViewController view)
    {
    }

    private void InitDungeonIconAnim()
    {
        // The animator is looked up once and reused on later calls.
        if (this.dungeonIconAnim == null)
        {
            this.dungeonIconAnim = this.dungeonRoot.GetComponentInChildren<tk2dSpriteAnimator>();
        }
        // dungeonModel has to be loaded first, which Start does before calling this method.
        CommonFactory.Instance.SetStageIconAnimation(this.dungeonIconAnim, this.dungeonModel.stageIconId, this.dungeonModel.IconName);
        this.dungeonIconAnim.Play();
    }

    private void SetupButtonYesNo(string yesText, string noText)
    {
        UnityUtility.SetText(this.buttonYesLabel, yesText);
        UnityUtility.SetText(this.buttonNoLabel, noText);
    }

    private void SetupButtonYesOnly(string yesText)
    {
        // The no button is hidden and the yes button is centred at x = 0.
        this.noSpriteObj.SetActive(false);
        this.yesSpriteObj.transform.SetLocalPositionX(0f);
        UnityUtility.SetText(this.buttonYesLabel, yesText);
    }

    private void SetupButtonNoOnly(string noText)
    {
        this.yesSpriteObj.SetActive(false);
        this.noSpriteObj.transform.SetLocalPositionX(0f);
        UnityUtility.SetText(this.buttonNoLabel, noText);
    }
}
