/*
 * Explains what unlocks a co-op map node and how far the player is from unlocking it. Setup picks
 * a locked or unlocked title from the runtime map point and writes the body for the node's lock
 * type into bodyText. Start then puts that text on the label and grows the dialog by its height,
 * so Setup must run before Start. Awake caches the UIElasticController that Start resizes.
 */
using UnityEngine;

[RequireComponent(typeof(UIElasticController))]
public class CoopLockDialogController : UIDialogViewController
{

    [SerializeField]
    private UIShadowTextController titleLabel;

    [SerializeField]
    private tk2dTextMesh bodyLabel;

    [SerializeField]
    private GameObject iconRoot;

    [SerializeField]
    private tk2dSprite iconSprite;




    private UIElasticController elasticCtr;
    private string bodyText;
    private float iconWidth = 20f;
    



    public void Setup(FmNode node)
    {
        var rtMapPoint = MenuManager.Instance.GetRtMapPoint(MpManager.Instance.GetMapPathId(node.m_index));
        // A missing runtime map point counts as locked, and GetProgress treats it as zero
        // progress.
        bool unlocked = rtMapPoint != null && rtMapPoint.Unlocked;
        if (unlocked)
        {
            UnityUtility.SetText(titleLabel, StringUtility.Dialogs.CoopLockDialog.TitleUnlocked);
        }
        else
        {
            UnityUtility.SetText(titleLabel, StringUtility.Dialogs.CoopLockDialog.TitleLocked);
        }

        var nodeBase = MpUtility.GetNodeBase<FmMapData.NodeKey>(node);
        var master = MasterManager.Instance.GetMpLockModel(nodeBase.m_lockId);
        // Lock types without a case below leave bodyText unchanged.
        switch (master.LockType)
        {
            case Defs.Coop.LockType.DefeatMonster:
				{
					// The remaining count is required minus progress: required 10 with progress 3
					// shows 7. Once the node is unlocked, the unlocked string replaces the
					// progress text.
					string progress = unlocked ? StringUtility.Dialogs.CoopLockDialog.Unlocked :
						string.Format(StringUtility.Dialogs.CoopLockDialog.ProgressMonster, master.required - this.GetProgress(rtMapPoint));
					this.bodyText = string.Format(StringUtility.Dialogs.CoopLockDialog.BodyDefeatMonster, master.required, progress);
				}
                break;

            case Defs.Coop.LockType.DefeatBoss:
				{
					string progress = unlocked ? StringUtility.Dialogs.CoopLockDialog.Unlocked :
						string.Format(StringUtility.Dialogs.CoopLockDialog.ProgressMonster, master.required - this.GetProgress(rtMapPoint));
					// A negative unlock node index means there is no specific node, so the text
					// without a map position is used.
					if (0 <= nodeBase.m_unlockNodeIdx)
					{
						string mapPos = MpUtility.GetMapPosStr(nodeBase.m_unlockNodeIdx);
						this.bodyText = string.Format(StringUtility.Dialogs.CoopLockDialog.BodyDefeatBoss, mapPos, master.required, progress);
					} else
					{
						this.bodyText = string.Format(StringUtility.Dialogs.CoopLockDialog.BodyDefeatAnyBoss, master.required, progress);
					}
				}
				break;

            case Defs.Coop.LockType.Cp:
				{
					string progress = unlocked ? StringUtility.Dialogs.CoopLockDialog.Unlocked :
						string.Format(StringUtility.Dialogs.CoopLockDialog.ProgressCp, master.required - this.GetProgress(rtMapPoint));
					this.bodyText = string.Format(StringUtility.Dialogs.CoopLockDialog.BodyCp, master.required, progress);
				}
                break;
        }
       
    }

    protected override void Start()
    {

        UnityUtility.SetText(bodyLabel, bodyText);

        // The label height is taken as an absolute value and used both to grow the dialog and to
        // raise the icon.
        float yadd = Mathf.Abs(bodyLabel.GetCustomMeshDimensionsForString(bodyLabel.text).y);
        elasticCtr.AddY(yadd);

        if (iconRoot.activeSelf)
        {
            iconRoot.transform.AddLocalPositionY(yadd);
            // The icon is placed just left of the text. A 200-wide body with the 20 icon width
            // gives x = -100 - 10 = -110.
            float xpos = (-bodyLabel.GetCustomMeshDimensionsForString(bodyLabel.text).x / 2f) - iconWidth / 2f;
            iconRoot.transform.SetLocalPositionX(xpos);
        }

        base.Start();
    }

    private void Awake()
    {
        elasticCtr = gameObject.GetComponent<UIElasticController>();
    }

    private int GetProgress(MpRtMapPointModel rtMapPoint)
    {
        return rtMapPoint != null ? rtMapPoint.progress : 0;
    }

}
