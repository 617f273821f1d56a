/*
 * Debug panel for picking one skill pair of a large unit. Setup gathers (skill, second skill)
 * pairs from the unit's OptModel in a fixed order: fAtkSkill, each oneTimes entry, skill1 to
 * skill4 of each data entry, then skill1 to skill4 of crz. It keeps only pairs whose first skill
 * is above 0 and drops exact repeats. It then clones the skillToggle template into a two-column
 * grid under one ToggleGroup, preselecting the pair held in DebugManager. Skill1 and Skill2 read
 * back the pair at the position of the first toggle that is on, or 0 when none is.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIGameDebugLargeSkillController : MonoBehaviour {
    [SerializeField]
    private GameObject skillToggle;

    private LargeUnitController unit;
    private List<StSkill> skills = new List<StSkill>();
    private List<Toggle> toggles = new List<Toggle>();

    /// <summary>
    /// A skill id and its paired second skill. AddSkill treats two entries as equal only when both
    /// ids match.
    /// </summary>
    struct StSkill
    {
        public int skill1;
        public int skill2;

        public StSkill(int _skill1, int _skill2)
        {
            skill1 = _skill1;
            skill2 = _skill2;
        }
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public int Skill1
    {
        get
        {
            int i = index;
            // With no toggles, or none switched on, both properties return 0.
            if (i < 0) { return 0; }
            return skills[i].skill1;
        }
    }

    public int Skill2
    {
        get
        {
            int i = index;
            if (i < 0) { return 0; }
            return skills[i].skill2;
        }
    }

    private int index
    {
        get
        {
            int i;
            if (toggles.Count == 0) { return -1; }

            for (i = 0; i < toggles.Count; i++)
            {
                Toggle toggle = toggles[i];
                if (toggle.isOn)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    private void AddSkill(int skill1, int skill2)
    {
        // Linear scan. The same first skill with a different second skill is still added as a
        // separate entry.
        foreach(StSkill skill in skills)
        {
            if(skill.skill1 == skill1 && skill.skill2 == skill2) {
                return;
            }
        }

        skills.Add( new StSkill(skill1, skill2) );
    }

    public void Setup(UnitController _unit)
    {
        // The cast throws InvalidCastException if the unit is not a LargeUnitController.
        unit = (LargeUnitController) _unit;
        skills.Clear();

        // Toggles from an earlier Setup are destroyed so that repeated calls do not stack rows.
        foreach (Toggle toggle in toggles)
        {
            Destroy(toggle.gameObject);
        }
        toggles.Clear();


        LUnitOptMasterModel masterModel = unit.OptModel;

        if (masterModel.fAtkSkill > 0)
        {
            AddSkill(masterModel.fAtkSkill, masterModel.fAtkSkill_2nd);
        }        

        if (masterModel.oneTimes != null)
        {
            foreach (LUnitOptOneTimeModel model_otm in masterModel.oneTimes)
            {
                if (model_otm.skill > 0)
                {
                    AddSkill(model_otm.skill, model_otm.skill_2nd);
                }
            }
        }

        if (masterModel.data != null)
        {
            foreach (LUnitOptModel model_om in masterModel.data)
            {
                if (model_om.skill1 > 0)
                {
                    AddSkill(model_om.skill1, model_om.skill1_2nd);
                }

                if (model_om.skill2 > 0)
                {
                    AddSkill(model_om.skill2, model_om.skill2_2nd);
                }

                if (model_om.skill3 > 0)
                {
                    AddSkill(model_om.skill3, model_om.skill3_2nd);
                }

                if (model_om.skill4 > 0)
                {
                    AddSkill(model_om.skill4, model_om.skill4_2nd);
                }

            }
        }

        if (masterModel.crz != null)
        {
            LUnitOptModel model_crz = masterModel.crz;

            if (model_crz.skill1 > 0)
            {
                AddSkill(model_crz.skill1, model_crz.skill1_2nd);
            }

            if (model_crz.skill2 > 0)
            {
                AddSkill(model_crz.skill2, model_crz.skill2_2nd);
            }

            if (model_crz.skill3 > 0)
            {
                AddSkill(model_crz.skill3, model_crz.skill3_2nd);
            }

            if (model_crz.skill4 > 0)
            {
                AddSkill(model_crz.skill4, model_crz.skill4_2nd);
            }
        }
        // With no candidates the template is left untouched and no toggles are made.
        if (skills.Count == 0) { return; }

        // スキル列挙
        UnityUtility.Active(skillToggle);
        // The template was just activated so that clones start active, and it is hidden again
        // after the loop. All clones share this object's ToggleGroup.
        ToggleGroup group = gameObject.GetComponent<ToggleGroup>();
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        Vector3 initPos = skillToggle.transform.localPosition;
        Vector2 initRectSize = rect.sizeDelta;
        int count = 0;

        for (int i = 0; i < skills.Count; i++)
        {
            StSkill skill = skills[i];
            SkillMasterModel sm = MasterManager.Instance.GetLargeSkill(skill.skill1);
            // A pair whose first skill has no large-skill master gets no toggle.
            if (sm == null) { continue; }

            // Even positions go in the left column and odd ones 200 units to the right. The row
            // number, count, grows at each even position after the first. Example: positions 0 and
            // 1 share row 0, and 2 and 3 share row 1, 30 units lower.
            bool isLeft = (i % 2 == 0);
            if (i > 0)
            {
                count += (isLeft) ? 1 : 0;
            }

            GameObject toggleObj = Instantiate(skillToggle);
            toggleObj.transform.SetParent(gameObject.transform);
            toggleObj.transform.localPosition = new Vector3(initPos.x + ((isLeft) ? 0 : 200), initPos.y - 30 * count, initPos.z);
            toggleObj.transform.localScale = Vector3.one;

            Text txt = toggleObj.GetComponentInChildren<Text>();
            txt.text = sm.name;

            Toggle toggle = toggleObj.GetComponent<Toggle>();
            toggle.group = group;
            // Preselects the pair that DebugManager currently holds.
            toggle.isOn = (DebugManager.Instance.LargeSkill1 == skill.skill1) && (DebugManager.Instance.LargeSkill2 == skill.skill2);
            toggles.Add(toggle);

            // Height grows with the rows: 40 plus 30 per row, so two rows give 40 + 30 * 2 = 100.
            rect.sizeDelta = new Vector2(initRectSize.x, 40 + 30 * (count+1));
        }

        UnityUtility.Deactive(skillToggle);
    }
}
