/*
 * Lets the player choose up to two sub-attributes for one unit from a grid of 15 buttons (five
 * attributes by three levels), then writes the choice into a request object. Setup must run first.
 * It stores the unit and the request, and converts the unit's current sub-attributes to 0-based
 * attribute and level indices, using -1 when a slot is absent. It also labels and tints every
 * button and locks any level whose required experience the unit lacks. Selection and clear presses
 * update the two slots and the highlight through SetSubAttrLvActive, and the confirm press encodes
 * both slots into the request.
 */
using UnityEngine;

public class SubAttrSettingDialogController : UIDialogViewController
{
    public GameObject[] subAttrLabels; //２つ
    /// <summary>
    /// Indexed as attribute * MAX_SUB_ATTR_LV + level, so attribute 2 at level 1 is element 7.
    /// </summary>
    public GameObject[] subAttrButtonObjects; //15 (5属性*3レベル)
    public GameObject disableIconPrefab;

    private UnitModel unitModel;
    /// <summary>
    /// A slot is an attribute index plus a 0-based level, and both are -1 together when the slot is
    /// empty. Because loop levels start at 0, an empty slot never matches any button.
    /// </summary>
    private int selectedSub1Attr; //0～選択肢なし
    private int selectedSub1AttrLv; //0～selectedSub1Attr==-1なら-1
    private int selectedSub2Attr; //0～選択肢なし
    private int selectedSub2AttrLv; //0～selectedSub2Attr==-1なら-1
    private SubAttrSettingRequestParams requestParams;

    /// <summary>
    /// One color per attribute, looked up by button index / MAX_SUB_ATTR_LV, so at least five
    /// entries are needed.
    /// </summary>
    public Color[] subAttrColors;

    private static readonly int MAX_SUB_ATTR_NUM = 5;
    private static readonly int MAX_SUB_ATTR_LV = 3;

    public SubAttrSettingDialogController()
    {
    }
    protected virtual void Awake()
    {
    }
    protected override void Start()
    {
        base.Start();
    }

    public void Setup(UnitModel _unitModel, SubAttrSettingRequestParams _requestParams)
    {
        unitModel = _unitModel;
        requestParams = _requestParams;
        if (unitModel.HasSub1Attr)
        {
            selectedSub1Attr = (int)unitModel.Sub1Attr;
            // Unit levels are 1-based; the dialog keeps them 0-based to match the button grid.
            selectedSub1AttrLv = unitModel.Sub1AttrLv - 1;
        }
        else
        {
            selectedSub1Attr = -1;
            selectedSub1AttrLv = -1;
        }
        if (unitModel.HasSub2Attr)
        {
            selectedSub2Attr = (int)unitModel.Sub2Attr;
            selectedSub2AttrLv = unitModel.Sub2AttrLv - 1;
        }
        else
        {
            selectedSub2Attr = -1;
            selectedSub2AttrLv = -1;
        }

        //属性
        for (int i = 0; i < subAttrLabels.Length; i++)
        {
            var uiText = subAttrLabels[i].GetComponentInChildren<UIShadowTextController>();
            UnityUtility.SetText(uiText, StringUtility.SUB_ATTR + UnityUtility.NumString(i + 1));
        }

        //自分が持ってる属性経験値
        int[] attrExps = MasterManager.Instance.SubAttrLvExp;
        int[] myAttrExps = unitModel.SubAttrExp;
        for (int attr = 0; attr < MAX_SUB_ATTR_NUM; attr++)
        {
            //項目の表示物
            int myAttrExp = myAttrExps[attr];

            for (int lv = 0; lv < MAX_SUB_ATTR_LV; lv++)
            {
                // The name table steps by GameUtility.SUB_ATTR_LV_MAX per attribute, while the
                // button array steps by the local MAX_SUB_ATTR_LV.
                int attrlvIndex = attr * GameUtility.SUB_ATTR_LV_MAX + lv;
                int buttonIndex = attr * MAX_SUB_ATTR_LV + lv;
                //属性LV
                string name = StringUtility.SUB_ATTR_NAMES[attrlvIndex];

                //ボタンと、背景の色に名前を表示
                var _list = subAttrButtonObjects[buttonIndex];
                UnityUtility.SetText(_list.GetComponentInChildren<UIShadowTextController>(), name);

                //ボタンの有効無効
                bool isActive = (attr == selectedSub1Attr && lv == selectedSub1AttrLv) ||
                                (attr == selectedSub2Attr && lv == selectedSub2AttrLv);
                SetSubAttrLvActive(buttonIndex, isActive);

                //所有する属性経験値と必要な属性経験値を比べ、必要量を下回っていたら選択不可能な表示にする
                if (myAttrExp < attrExps[lv])
                {
                    // The required experience depends only on the level, not the attribute. With
                    // attrExps of {0, 50, 200} and 120 owned, levels 0 and 1 stay enabled and
                    // level 2 is locked.
                    _list.GetComponent<tk2dUIButton>().Disable = true;
                    AddDisableIcon(_list);
                }
            }
        }
    }

    /// <summary>
    /// Puts a copy of the disable icon under the button, offset -5 on its local z, and moves the
    /// icon and its children to the Dialog layer.
    /// </summary>
    private void AddDisableIcon(GameObject button)
    {
        var icon = GameObject.Instantiate(disableIconPrefab);
        icon.transform.SetParent(button.transform);
        icon.transform.localPosition = new Vector3(0, 0, -5);
        GameUtility.ChangeLayersRecursively(icon, "Dialog");
    }

    private void SetSubAttrLvActive(int index, bool active)
    {
        var _list = subAttrButtonObjects[index];

        // Recovers the attribute from the button index to pick its color; index 13 gives attribute
        // 4.
        int attr = index / MAX_SUB_ATTR_LV;
        
        //アクティブなら1、違ったら0.5の明るさに変化させる
        float colorFact = active ? 1 : 0.5f;
        Color nowColor = new Color(colorFact, colorFact, colorFact, 1);
        Color attrColor = subAttrColors[attr];
        // Only the sprite named DecoSprite carries the attribute color; other sprites and the
        // label get plain gray. For an inactive button with attribute color (1, 0.4, 0), the deco
        // becomes (0.5, 0.2, 0) and the rest (0.5, 0.5, 0.5); alpha stays 1.
        Color decoColor = new Color(attrColor.r * colorFact, attrColor.g * colorFact, attrColor.b * colorFact, 1);

        var sprites = _list.GetComponentsInChildren<tk2dBaseSprite>();
        foreach (var s in sprites)
        {
            if (s.name == "DecoSprite") s.color = decoColor;
            else s.color = nowColor;
        }
        var _uiText = _list.GetComponentInChildren<UIShadowTextController>();
        _uiText.color = nowColor;
    }

    //ボタン押されたら呼ばれる
    public void SubAttrSettingMessage(int index)
    {
        // Index 11 gives attribute 3, level 2.
        int inputAttr = index / MAX_SUB_ATTR_LV;
        int inputLv = index % MAX_SUB_ATTR_LV;

        // Attributes 0-2 (buttons 0-8) can only fill the first slot, and attributes 3-4 (buttons
        // 9-14) only the second, so a press never moves a choice between slots.
        if (inputAttr <= 2)  //1つめのサブ属性として登録する項目が押された時
        {
            // Pressing the button already selected changes nothing; a slot is emptied only through
            // SubAttrClearMessage.
            if (selectedSub1Attr != inputAttr || selectedSub1AttrLv != inputLv)
            {
                //以前の選択項目を非ON状態に切り替え
                if (selectedSub1Attr >= 0)
                {
                    int oldButtonIdx = selectedSub1Attr * MAX_SUB_ATTR_LV + selectedSub1AttrLv;
                    SetSubAttrLvActive(oldButtonIdx, false);
                }
                //選択項目をON状態にし保存
                SetSubAttrLvActive(index, true);
                selectedSub1Attr = inputAttr;
                selectedSub1AttrLv = inputLv;
            }
        }
        else
        {
            if (selectedSub2Attr != inputAttr || selectedSub2AttrLv != inputLv)
            {
                //以前の選択項目を非ON状態に切り替え
                if (selectedSub2Attr >= 0)
                {
                    int oldButtonIdx = selectedSub2Attr * MAX_SUB_ATTR_LV + selectedSub2AttrLv;
                    SetSubAttrLvActive(oldButtonIdx, false);
                }
                //選択項目をON状態にし保存
                SetSubAttrLvActive(index, true);
                selectedSub2Attr = inputAttr;
                selectedSub2AttrLv = inputLv;
            }
        }
    }

    //クリアボタンが押されたら呼ばれる
    public void SubAttrClearMessage(int index)
    {
        // Only 1 and 2 are handled; any other index leaves both slots unchanged.
        if (index == 1) //上段
        {
            //以前の選択項目を非ON状態に切り替え
            if (selectedSub1Attr >= 0)
            {
                int oldButtonIdx = selectedSub1Attr * MAX_SUB_ATTR_LV + selectedSub1AttrLv;
                SetSubAttrLvActive(oldButtonIdx, false);
            }
            //変数に保存
            selectedSub1Attr = -1;
            selectedSub1AttrLv = -1;
        }
        else if (index == 2) //下段
        {
            //以前の選択項目を非ON状態に切り替え
            if (selectedSub2Attr >= 0)
            {
                int oldButtonIdx = selectedSub2Attr * MAX_SUB_ATTR_LV + selectedSub2AttrLv;
                SetSubAttrLvActive(oldButtonIdx, false);
            }
            //変数に保存
            selectedSub2Attr = -1;
            selectedSub2AttrLv = -1;
        }
    }

    
    //決定ボタン
    public override void ReceivedMessage(int index)
    {
        //選択したら、リクエストパラメータを編集
        requestParams.muid = unitModel.Uid;
        // Encodes slot, attribute and 1-based level as one number, or 0 when the slot is empty.
        // First-slot attribute 1 at level index 2 gives 100 + 10 + 3 = 113; second-slot attribute
        // 3 at level index 0 gives 200 + 30 + 1 = 231.
        requestParams.sub1AttrValue = (selectedSub1AttrLv == -1 ? 0 : (100 + selectedSub1Attr*10 + selectedSub1AttrLv+1));
        requestParams.sub2AttrValue = (selectedSub2AttrLv == -1 ? 0 : (200 + selectedSub2Attr*10 + selectedSub2AttrLv+1));

        base.ReceivedMessage(index);
    }
}
