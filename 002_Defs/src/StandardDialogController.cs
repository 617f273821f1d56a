/*
 * Fills a generic dialog's title, explanation and button labels. Awake resolves the text meshes
 * from the public objects, so Setup and the setters must run after it. Each setter commits the
 * mesh so the new text shows.
 */
using UnityEngine;

public class StandardDialogController : UIDialogViewController
{
    public GameObject  titleTextObj;
    private tk2dTextMesh titleText;
    public GameObject  explainTextObj;
    private tk2dTextMesh explainText;

    public GameObject[]  buttonLabelObjs;
    private tk2dTextMesh[] buttonLabels;

    void Awake()
    {
        titleText   = titleTextObj.GetComponent<tk2dTextMesh>();
        explainText = explainTextObj.GetComponent<tk2dTextMesh>();
	
        buttonLabels = new tk2dTextMesh[buttonLabelObjs.Length];
        for(int i=0; i<buttonLabels.Length; i++)
        {
            buttonLabels[i] = buttonLabelObjs[i].GetComponent<tk2dTextMesh>();
        }
    }

    // UI生成
    public void Setup(string title, string explain, string[] buttonLabels)
    {
        SetTitle(title);
        SetExplain(explain);

        // buttonLabels here is the string parameter, which hides the field. More strings than
        // label objects throws on the field index, and fewer leave the remaining labels unchanged.
        for(int i=0; i<buttonLabels.Length; i++)
        {
            SetButtonLabel(i, buttonLabels[i]);
        }
    }

    public void SetTitle(string title)
    {
        titleText.text = title;
        titleText.Commit();
    }

    public void SetExplain(string explain)
    {
        explainText.text = explain;
        explainText.Commit();
    }

    public void SetButtonLabel(int index, string label)
    {
        buttonLabels[index].text = label;
        // Commit rebuilds the mesh; without it the text change does not appear.
        buttonLabels[index].Commit();
    }
}
