/*
 * Base class for drop items. Build stores the amount, an optional value and the first badge of the
 * list, and each item kind overrides In and Out. Finish runs the stored Out callback once, then
 * returns the object to the factory after a delay. Subclasses read isPause and endPoint.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドロップアイテムコントローラ
/// </summary>
public abstract class DropItemController : MonoBehaviour
{
    public delegate void DropItemHandler();


    private DropItemHandler outCallBack;
    protected Vector3 endPoint;

    public BadgeModel badgeModel;
    public GameUtility.DropItem Type;
    public int ANum { get { return aNum; } }
    public int OptionalVal { get { return optionalVal; } }
    private int aNum;
    private int optionalVal;

    protected bool isPause = false;

    public virtual void Pause(bool flag)
    {
        isPause = flag;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }


    private bool HasSoulPawn { get { return badgeModel != null; } }

    /// <summary>
    /// 追加値をセット
    /// </summary>
    /// <param name="aNum"></param>
    public void Build(int aNum, List<BadgeModel> badgeList, int optionalVal)
    {
        this.aNum = aNum;
        this.optionalVal = optionalVal;
        // A null or empty list leaves badgeModel null.
        this.badgeModel = (badgeList != null && badgeList.Count > 0) ? badgeList[0] : null;
    }

    public virtual void In()
    { }

    public virtual void Out(DropItemHandler m, Vector3 ePos)
    {
        outCallBack = m;
        endPoint = ePos;
    }

    protected virtual void Finish(float delayTime = 1f)
    {
        if (outCallBack != null) {
            outCallBack();
            // Cleared so that a second Finish cannot call it again, although Remove is still
            // scheduled.
            outCallBack = null;
        }
        Invoke("Remove", delayTime);
    }

    private void Remove()
    {
        GameFactory.Instance.DestroyDropItem(this.gameObject);
    }
}
