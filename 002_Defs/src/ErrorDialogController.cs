/*
 * Adds an error-code line to the common dialog. Each Setup overload writes that line first, then
 * passes its remaining arguments to the base setup of the same name.
 */
using System.Text;

public class ErrorDialogController : CommonDialogController
{
    public UnityEngine.GameObject ErrorCodeObj;
    private tk2dTextMesh errorCodeText;

    private StringBuilder SetErrorCode_sb = new StringBuilder(128);

    protected override void Awake()
    {
        base.Awake();
        // ErrorCodeObj must carry a tk2dTextMesh, because SetErrorCode writes to it without a null
        // check.
        errorCodeText = ErrorCodeObj.GetComponent<tk2dTextMesh>();
    }

    public void SetupSingle(string title, string explain, string button1, int errorCode)
    {
        SetErrorCode(errorCode);
        SetupSingle(title, explain, button1);
    }
    public void SetupDouble(string title, string explain, string buttonYes, string buttonNo, int errorCode)
    {
        SetErrorCode(errorCode);
        SetupDouble(title, explain, buttonYes, buttonNo);
    }
    public void SetupTriple(string title, string explain, string button1, string button2, string button3, int errorCode)
    {
        SetErrorCode(errorCode);
        SetupTriple(title, explain, button1, button2, button3);
    }

    private void SetErrorCode(int errorCode)
    {
        // The shared builder is cleared before each use. The text is "CODE:" plus the number, then
        // a space and the encoded user id when one is known. The session uid is preferred and the
        // saved uid is the fallback. When both are zero or less, the text is just "CODE:404" for
        // errorCode 404.
        SetErrorCode_sb.Length = 0;
        SetErrorCode_sb.AppendFormat("CODE:{0}", errorCode);
        int uid = WWWManager.Instance.Uid;
        if (uid > 0)
        {
            SetErrorCode_sb.AppendFormat(" {0}", GameUtility.UserIdEncode(uid));
        }
        else {
            uid = SaveManager.Instance.LoadUid();
            if (uid > 0)
            {
                SetErrorCode_sb.AppendFormat(" {0}", GameUtility.UserIdEncode(uid));
            }
        }
        errorCodeText.text = SetErrorCode_sb.ToString();
        errorCodeText.Commit();
    }
}
