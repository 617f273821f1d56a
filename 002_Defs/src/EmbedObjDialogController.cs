/*
 * Builds a dialog whose body holds a caller-supplied object between optional top and bottom texts,
 * with one, two or three buttons. Awake caches components from the serialized objects. Setup then
 * fills the buttons and texts, parents the embedded object under objRoot, and finally calls
 * Resize. Resize measures the committed label text and lays everything out from the top down, with
 * positions as increasingly negative y values. Heights come from fixed constants in local units.
 */
using UnityEngine;

public class EmbedObjDialogController : UIDialogViewController
{
    private static readonly string TAG = "EmbedObjDialogController";
    public GameObject bgObj;
    private tk2dSlicedSprite bg;
    public GameObject decoObj;
    private tk2dSlicedSprite deco;
    public GameObject titleLabelObj;
    private UIShadowTextController titleLabel;
    public GameObject explainLabelTopObj;
    private tk2dTextMesh explainLabelTop;
    public GameObject explainLabelBottomObj;
    private tk2dTextMesh explainLabelBottom;
    public GameObject objRoot;
    private GameObject embedObj;
    public GameObject[] ButtonObjects;

    /// <summary>
    /// BORDER_HEIGHT is the frame margin, TOP_HEIGHT the title band, BOTTOM_HEIGHT the band the
    /// buttons are centred in, and ITEM_INTERVAL_HEIGHT the gap between body items.
    /// </summary>
    private readonly float BORDER_HEIGHT = 20f;
    private readonly float TOP_HEIGHT = 45f;
    private readonly float BOTTOM_HEIGHT = 45f + 70f;
    private readonly float ITEM_INTERVAL_HEIGHT = 20f;

    protected virtual void Awake()
    {
        // When an object is unassigned its lookup is skipped and the cached component stays null;
        // SetTitleText and SetTextMesh check for that.
        if (bgObj != null)
            bg = bgObj.GetComponent<tk2dSlicedSprite>();

        if (decoObj != null)
            deco = decoObj.GetComponent<tk2dSlicedSprite>();

        if (titleLabelObj != null)
            titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();

        if (explainLabelTopObj != null)
            explainLabelTop = explainLabelTopObj.GetComponent<tk2dTextMesh>();

        if (explainLabelBottomObj != null)
            explainLabelBottom = explainLabelBottomObj.GetComponent<tk2dTextMesh>();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="explainTop">Explain top.</param>
    /// <param name="explainBottom">Explain bottom.</param>
    public void Setup(string title, string explainTop, string explainBottom, GameObject _embedObj, float _embedObjHeight, string button1, string button2, string button3)
    {
        // The button group is chosen by the highest-numbered non-empty label. A non-empty button3
        // activates the three-button group even if button1 or button2 are empty, and with all
        // three empty no group is activated. If the chosen group is unassigned, Setup returns at
        // once and leaves the title, texts, embedded object and layout untouched.
        if (!string.IsNullOrEmpty(button3))
        {
            // ボタンがない場合はリターン
            if (ButtonObjects[2] == null) { return; }

            ButtonObjects[2].SetActive(true);
            var buttonObj = ButtonObjects[2].GetComponent<DialogButtonController>();
            var cdbc1 = buttonObj.Buttons[0].GetComponent<CommonDialogButtonController>();
            var cdbc2 = buttonObj.Buttons[1].GetComponent<CommonDialogButtonController>();
            var cdbc3 = buttonObj.Buttons[2].GetComponent<CommonDialogButtonController>();
            cdbc1.SetLabel(button1);
            cdbc2.SetLabel(button2);
            cdbc3.SetLabel(button3);
        }
        else if (!string.IsNullOrEmpty(button2))
        {
            // ボタンがない場合はリターン
            if (ButtonObjects[1] == null) { return; }

            ButtonObjects[1].SetActive(true);
            var buttonObj = ButtonObjects[1].GetComponent<DialogButtonController>();
            var cdbc1 = buttonObj.Buttons[0].GetComponent<CommonDialogButtonController>();
            var cdbc2 = buttonObj.Buttons[1].GetComponent<CommonDialogButtonController>();
            cdbc1.SetLabel(button1);
            cdbc2.SetLabel(button2);
        }
        else if (!string.IsNullOrEmpty(button1))
        {
            // ボタンがない場合はリターン
            if (ButtonObjects[0] == null) { return; }

            ButtonObjects[0].SetActive(true);
            var buttonObj = ButtonObjects[0].GetComponent<DialogButtonController>();
            var cdbc1 = buttonObj.Buttons[0].GetComponent<CommonDialogButtonController>();
            cdbc1.SetLabel(button1);
        }

        SetTitleText(title);
        SetExplainText(explainTop, explainBottom);

        // The object is taken only when objRoot exists. Its height still feeds Resize either way,
        // but Resize positions objRoot only when embedObj was set.
        if (objRoot != null && _embedObj != null)
        {
            embedObj = _embedObj;
            // SetParent with one argument keeps the world position, so localPosition is reset
            // below to put the object at objRoot's origin. The layer change applies to the object
            // and its children.
            embedObj.transform.SetParent(objRoot.transform);
            GameUtility.ChangeLayersRecursively(embedObj, "Dialog");

            embedObj.transform.localPosition = Vector3.zero;
        }

        // Runs last because it measures the label text written just above.
        Resize(_embedObjHeight);
    }

    private void SetTitleText(string title)
    {
        if (titleLabel != null)
        {
            titleLabel.Text = title;
        }
    }

    private void SetExplainText(string explainTop, string explainBottom)
    {
        SetTextMesh(explainLabelTop, explainTop);
        SetTextMesh(explainLabelBottom, explainBottom);
    }

    /// <summary>
    /// A null mesh is skipped silently. Commit applies the new text to the tk2d mesh.
    /// </summary>
    private void SetTextMesh(tk2dTextMesh textMesh, string text)
    {
        if (textMesh == null)
            return;

        textMesh.text = text;
        textMesh.Commit();
    }

    private void Resize(float embedObjHeight)
    {
        // 中コン部のサイズ算出
        float labelHeightTop = explainLabelTop.text.Length == 0 ? 0 : Mathf.Abs(explainLabelTop.GetCustomMeshDimensionsForString(explainLabelTop.text).y);
        float labelHeightBottom = explainLabelBottom.text.Length == 0 ? 0 : Mathf.Abs(explainLabelBottom.GetCustomMeshDimensionsForString(explainLabelBottom.text).y);

        // There are three base gaps plus one per visible label. Example: top label 30 high, bottom
        // label empty, embed height 100 gives itemNum = 3 + 1 = 4, decoHeight = 4 * 20 + 30 + 100
        // = 210 and totalHeight = 45 + 115 + 210 + 40 = 410.
        int itemNum = 3 + ((labelHeightTop > 0f) ? 1 : 0) + ((labelHeightBottom > 0f) ? 1 : 0);
        float decoHeight = itemNum * ITEM_INTERVAL_HEIGHT + labelHeightTop + labelHeightBottom + embedObjHeight;

        // 中コンのセット
        deco.dimensions = new Vector2(deco.dimensions.x, decoHeight);
        // The body panel sits one border plus the title band below the top, at y = -65.
        deco.transform.localPosition = new Vector3(0.0f, -TOP_HEIGHT - BORDER_HEIGHT, deco.transform.localPosition.z);

        // 全体サイズのセット
        float totalHeight = TOP_HEIGHT + BOTTOM_HEIGHT + decoHeight + 2 * BORDER_HEIGHT;
        bg.dimensions = new Vector2(bg.dimensions.x, totalHeight);

        // タイトルの位置
        titleLabelObj.transform.localPosition = new Vector3(0.0f, -(BORDER_HEIGHT + TOP_HEIGHT * 0.5f), titleLabelObj.transform.localPosition.z);

        // ボタンの位置（boxのy位置は中央点だから、BORDER_HEIGHT + BOTTOM_HEIGHT * 0.5fだと境界線になる）
        ButtonObjects[0].transform.parent.localPosition = new Vector3(0.0f, -totalHeight + (BORDER_HEIGHT + BOTTOM_HEIGHT * 0.5f), ButtonObjects[0].transform.parent.localPosition.z);

        // The layout cursor starts 1.5 gaps below the title band: -(20 + 45 + 30) = -95. Each item
        // moves the cursor down by half its height, is placed at its centre, then moves it down by
        // the other half plus one gap. Example: a top label 30 high centres at -110, leaving the
        // cursor at -145; an embed 100 high then centres at -195, leaving it at -265.
        float topPos = -(BORDER_HEIGHT + TOP_HEIGHT + ITEM_INTERVAL_HEIGHT * 1.5f);
        // 説明文上
        if (labelHeightTop > 0f)
        {
            UnityUtility.Active(explainLabelTopObj);
            topPos -= labelHeightTop * 0.5f;
            explainLabelTopObj.transform.localPosition = new Vector3(0.0f, topPos, explainLabelTopObj.transform.localPosition.z);
            topPos -= labelHeightTop * 0.5f + ITEM_INTERVAL_HEIGHT;
        }
        else {
            UnityUtility.Deactive(explainLabelTopObj);
        }

        // 表示物体
        if (embedObj != null)
        {
            topPos -= embedObjHeight * 0.5f;
            objRoot.transform.localPosition = new Vector3(0.0f, topPos, objRoot.transform.localPosition.z);
            topPos -= embedObjHeight * 0.5f + ITEM_INTERVAL_HEIGHT;
        }

        // 説明文下
        if (labelHeightBottom > 0f)
        {
            // The bottom label is the last item, so no trailing gap is subtracted after it.
            UnityUtility.Active(explainLabelBottomObj);
            topPos -= labelHeightBottom * 0.5f;
            explainLabelBottomObj.transform.localPosition = new Vector3(0.0f, topPos, explainLabelBottomObj.transform.localPosition.z);
        }
        else {
            UnityUtility.Deactive(explainLabelBottomObj);
        }

        // 背景
        bgObj.transform.localPosition = new Vector3(bgObj.transform.localPosition.x, totalHeight * 0.5f, bgObj.transform.localPosition.z);
    }
}
