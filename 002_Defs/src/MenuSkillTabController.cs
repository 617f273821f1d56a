/*
 * Awake finds the tab contents by child path, looking up the awaken ones only when isAwaken is
 * set. Setup reads the skill, awaken skill and leader skill from MasterManager, writes their
 * labels and caches the skill's level and turn numbers. It then calls SetTab to show the active
 * tab's content and arrange the tab objects. The tab message methods change activeTab and redraw.
 * OnUpdate reports touches on the shared explanation collider only while a skill or awaken tab
 * with content is shown. activeTab survives Setup unless resetTabPosition is true.
 */
using System;
using UnityEngine;

/// <summary>
/// Skill panel with tabs. It uses two tabs (skill and leader) when the unit has no awaken skill,
/// and three (skill, awaken, leader) when it does and the panel has the awaken tab.
/// </summary>
public class MenuSkillTabController : MonoBehaviour
{
    /// <summary>
    /// When false, Awake skips the AwakenSkill lookups and every awaken field stays null. Code that
    /// uses them checks isAwaken, is3Tab or null first.
    /// </summary>
    [SerializeField]
    private bool isAwaken;

    private GameObject skillRoot;
    [SerializeField]
    private GameObject skillTitleObj;
    [SerializeField]
    private GameObject skillExplainObj;

    [SerializeField]
    private GameObject skillLvObj;
    [SerializeField]
    private GameObject skillTurnObj;
    [SerializeField]
    private GameObject skillTurnLabelObj;
    private tk2dSlicedSprite skillLvSplite;

    private GameObject awakenSkillRoot;
    private GameObject awakenSkillCostRoot;

    private GameObject leaderSkillRoot;
    [SerializeField]
    private GameObject leaderSkillTitleObj;
    [SerializeField]
    private GameObject leaderSkillExplainObj;

    [SerializeField]
    private GameObject skillExplainColliderObj;

    [SerializeField]
    private GameObject tab2Root;
    [SerializeField]
    private GameObject tab3Root;

    [SerializeField]
    private GameObject[] tab2Objs;
    [SerializeField]
    private GameObject[] tab3Objs;

    private bool is3Tab;
    /// <summary>
    /// 0 is the skill tab. 1 is the awaken tab with three tabs and the leader tab with two. 2 is
    /// the leader tab with three.
    /// </summary>
    private int activeTab;

    private UIShadowTextController skillTitle;
    private UIShadowTextController skillExplain;

    private UIShadowTextController awakenSkillTitle;
    private UIShadowTextController awakenSkillExplain;
    private UIShadowTextController awakenSkillCostTitle;
    private UIShadowTextController awakenSkillCostLabel;

    private UIShadowTextController lSkillTitle;
    private UIShadowTextController lSkillExplain;

    private UIShadowTextController skillLvLabel;
    private UIShadowTextController skillTurnLabel;

    private BoxCollider skillExplainCollider;

    /// <summary>
    /// Cached by SetUpCommon so DispSkillMax can redraw the level and turn later without the unit
    /// model.
    /// </summary>
    private int setSkillLv;
    private int setSkillLvMax;
    private int setSkillTurn;
    private int setSkillMaxTurn;
    private bool hasSkill;
    private bool hasAwakenSkill;

    private void Awake()
    {
        skillRoot = transform.Find("Skill").gameObject;
        leaderSkillRoot = transform.Find("LSkill").gameObject;

        skillTitle = skillTitleObj.GetComponent<UIShadowTextController>();
        skillExplain = skillExplainObj.GetComponent<UIShadowTextController>();

        lSkillTitle = leaderSkillTitleObj.GetComponent<UIShadowTextController>();
        lSkillExplain = leaderSkillExplainObj.GetComponent<UIShadowTextController>();

        skillExplainCollider = skillExplainColliderObj.GetComponent<BoxCollider>();

        skillLvSplite = skillLvObj.GetComponent<tk2dSlicedSprite>();
        skillLvLabel = skillLvObj.GetComponentInChildren<UIShadowTextController>();
        skillTurnLabel = skillTurnLabelObj.GetComponent<UIShadowTextController>();

        if (isAwaken)
        {
            awakenSkillRoot = transform.Find("AwakenSkill").gameObject;
            awakenSkillTitle = transform.Find("AwakenSkill/SkillTitle").GetComponent<UIShadowTextController>();
            awakenSkillExplain = transform.Find("AwakenSkill/SkillExplain").GetComponent<UIShadowTextController>();
            awakenSkillCostRoot = transform.Find("AwakenSkill/SkillCost").gameObject;
            awakenSkillCostTitle = transform.Find("AwakenSkill/SkillCost/Title").GetComponent<UIShadowTextController>();
            awakenSkillCostLabel = transform.Find("AwakenSkill/SkillCost/Label").GetComponent<UIShadowTextController>();
        }
    }

    public bool OnUpdate(Camera viewCamera, Action onSkillTabTouching,Action onAwakenSkillTabTouching)
    {
        // The leader tab never reaches the touch check, and neither does a skill or awaken tab
        // whose data was missing.
        if (!(IsSkillTab() && hasSkill) && !(IsAwakenSkillTab() && hasAwakenSkill)) return false;

        if (TouchUtility.IsTouching())
        {
            if (0 == (1 << this.gameObject.layer & viewCamera.cullingMask)) return false;

            var ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
            RaycastHit hit;
            // One collider serves both tabs. The active tab decides which callback runs, and a hit
            // returns true even when that callback is null.
            if (skillExplainCollider.Raycast(ray, out hit, 1e+08f))
            {
                if (IsSkillTab())
                {
                    if (null != onSkillTabTouching)
                        onSkillTabTouching();
                }
                else if (IsAwakenSkillTab())
                {
                    if (null != onAwakenSkillTabTouching)
                        onAwakenSkillTabTouching();
                }

                return true;
            }
        }

        return false;
    }

    public void Setup(UnitModel model,bool resetTabPosition,bool dispMax)
    {
        SetUpCommon(model.Skill, model.SLv, model.AwakenSkill1, model.LSkill, resetTabPosition, dispMax);
    }

    private void SetUpCommon(int _skill, int _skillLv, int _awakenSkill,  int _leaderSkill, bool resetTabPosition,bool dispMax)
    {
        if(resetTabPosition)
            activeTab = 0;

        // A positive awaken skill id selects three tabs, on a panel made with the awaken tab (isAwaken).
        is3Tab = isAwaken && 0 < _awakenSkill ;
        // Keeps the index valid when the layout goes from three tabs to two. A three-tab leader
        // tab (2) becomes 1, which is the leader tab in the two-tab layout.
        if (!is3Tab && activeTab > 1)
            activeTab = 1;

        // tab3Root is null-checked and may be unset; tab2Root must be assigned.
        if(null != tab3Root)
            tab3Root.SetActive(is3Tab);
        tab2Root.SetActive(!is3Tab);
        if(null != awakenSkillRoot)
            awakenSkillRoot.SetActive(is3Tab);
       

        // スキル.
        var skillData = MasterManager.Instance.GetSkill(_skill);
        // A missing record and one with an empty name both count as no skill. The zero level then
        // hides the level and turn objects when DispSkillMax runs.
        if (null == skillData || string.IsNullOrEmpty(skillData.name))
        {
            setSkillLv = 0;
            setSkillLvMax = 0;
            setSkillTurn = 0;
            setSkillMaxTurn = 0;
            skillTitle.Text = StringUtility.NONE;
            skillExplain.Text = string.Empty;

            hasSkill = false;
        }
        else
        {
            setSkillLv = _skillLv;
            setSkillLvMax = skillData.maxLv;
            // Turn counts for the unit's current level and for the skill's max level, both kept so
            // DispSkillMax can switch between them.
            setSkillTurn = GameUtility.CalcSkillTurn(skillData, _skillLv);
            setSkillMaxTurn = GameUtility.CalcSkillTurn(skillData, skillData.maxLv);
            skillTitle.Text = skillData.name;
            skillExplain.Text = skillData.Comment;

            hasSkill = true;
        }

        // Runs after the cached values above are set, because it reads only those.
        DispSkillMax(dispMax);

        // Reset before the check, so the flag stays false without the awaken tab or when the
        // awaken skill data is missing.
        hasAwakenSkill = false;
        if (isAwaken)
        {
            // 覚醒スキル.
            var awakenSkillData = MasterManager.Instance.GetSkill(_awakenSkill);
            if (null == awakenSkillData || string.IsNullOrEmpty(awakenSkillData.name))
            {
                awakenSkillTitle.Text = StringUtility.NONE;
                awakenSkillExplain.Text = string.Empty;
                awakenSkillCostRoot.SetActive(false);
            }
            else
            {
                awakenSkillTitle.Text = awakenSkillData.name;
                awakenSkillExplain.Text = awakenSkillData.Comment;

                awakenSkillCostRoot.SetActive(true);
                UnityUtility.SetText(awakenSkillCostTitle, StringUtility.Menu.Units.UnitDetailView.SPCostTitle);
                UnityUtility.SetText(awakenSkillCostLabel, awakenSkillData.rqPoint);

                hasAwakenSkill = true;
            }
        }

        // リーダースキル.
        var leaderSkillData = MasterManager.Instance.GetLeaderSkill(_leaderSkill);
        if (null == leaderSkillData || string.IsNullOrEmpty(leaderSkillData.name))
        {
            lSkillTitle.Text = StringUtility.NONE;
            lSkillExplain.Text = string.Empty;
        }
        else
        {
            lSkillTitle.Text = leaderSkillData.name;
            lSkillExplain.Text = leaderSkillData.Comment;
        }

        // Runs last, once is3Tab and the clamped activeTab are final.
        SetTab();
    }

    /// <summary>
    /// A level of 0 or less hides both the level and the turn objects. Below max the label shows
    /// level and max; at or above max it shows the StringUtility.NUMBER_MAX text. The background
    /// sprite is sized to the label width plus 11, keeping its height, so a label 80 wide gives a
    /// sprite 91 wide.
    /// </summary>
    private void SetSkillLvAndTurnLavel(int lv ,int turn,int maxLv)
    {
        if (lv > 0)
        {
                UnityUtility.Active(skillLvObj);
                UnityUtility.Active(skillTurnObj);
            if (lv < maxLv)
            {
                skillLvLabel.Text = string.Format("^00Lv.{0}/{1}", lv, maxLv);
            }
            else
            {
                skillLvLabel.Text = string.Format("^00Lv.^03{0}", StringUtility.NUMBER_MAX);
            }
            var size = skillLvSplite.dimensions;
            skillLvSplite.dimensions = new Vector2(skillLvLabel.GetMeshDimensions.x + 11f, size.y);
            skillTurnLabel.Text = turn.NumString();
        }
        else
        {
                UnityUtility.Deactive(skillLvObj);
                UnityUtility.Deactive(skillTurnObj);
        }
    }

    public void DispSkillMax(bool dispMax)
    {
        // Passing the level itself as maxLv makes lv < maxLv false, so the max label and the
        // max-level turn show. With dispMax false, level 3 of 10 shows level 3 of 10 and the turn
        // at level 3.
        if (dispMax && setSkillLv > 0)
        {
            SetSkillLvAndTurnLavel(setSkillLv, setSkillMaxTurn, setSkillLv);
        }
        else
        {
            SetSkillLvAndTurnLavel(setSkillLv, setSkillTurn, setSkillLvMax);
        }
    }
    
    private void SetTab()
    {
        GameObject[] objs = null;
        int max = 0;
        if (is3Tab)
        {
            objs = tab3Objs;
            max = 3;
            // This mode is chosen only when isAwaken is set, so Awake has found awakenSkillRoot.
            skillRoot.SetActive(activeTab == 0);
            awakenSkillRoot.SetActive(activeTab == 1);
            leaderSkillRoot.SetActive(activeTab == 2);
        }
        else
        {
            objs = tab2Objs;
            max = 2;
            skillRoot.SetActive(activeTab == 0);
            leaderSkillRoot.SetActive(activeTab == 1);
        }

        // The active tab goes to (0, 0, -5). Every other tab drops 7 units with z of -3 + i. With
        // three tabs and tab 1 active, tab 0 sits at z -3 and tab 2 at z -1.
        for (int i = 0; i < max; i++)
        {
            // タブ表示.
            if (i == activeTab)
                objs[i].transform.localPosition = new Vector3(0, 0, -5);
            else
                objs[i].transform.localPosition = new Vector3(0, -7 , -3 + i);
        }
    }
    
    public void SkillMessage(GameObject obj)
    {
        // Choosing the tab already shown does nothing, so no sound plays.
        if (activeTab == 0) return;

        SoundManager.Instance.PlayOK();

        activeTab = 0;
        SetTab();
    }

    public void AwakenSkillMessage(GameObject obj)
    {
        if (activeTab == 1) return;

        SoundManager.Instance.PlayOK();

        activeTab = 1;
        SetTab();
    }

    public void LSkillMessage(GameObject obj)
    {
        // The leader tab's index is 1 with two tabs and 2 with three, so both cases count as
        // already selected.
        if ((!is3Tab && activeTab == 1) || activeTab == 2) return;

        SoundManager.Instance.PlayOK();

        activeTab = is3Tab ? 2 : 1;
        SetTab();
    }

    private bool IsSkillTab()
    {
        return 0 == activeTab;
    }

    private bool IsAwakenSkillTab()
    {
        // With two tabs, index 1 is the leader tab, so the awaken tab can only be active in the
        // three-tab layout.
        if (!is3Tab) return false;

        return 1 == activeTab;
    }
}
