/*
 * Builds a debug panel with one row for each listed ticker type that has a master record. Each row
 * can fire its ticker at once or add it to a queue, and the queue can be fired as a whole. Start
 * creates the rows through addBtn and wires the two queue buttons. A row's play button goes to
 * PlayButton, and its push button appends the row's master id to m_pushTickerList. ReqAllButton
 * replays that list in push order through PlayButton, ReqClearButton empties it, and Update shows
 * the current queue every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DbgTickerListCtrl : MonoBehaviour
{
    /// <summary>
    /// Template cloned once per row. It must have direct children named PlayBtn, PushBtn and Text
    /// carrying Button, Button and Text components, because addBtn looks them up by those names.
    /// </summary>
    public GameObject m_itemObj;

    /// <summary>
    /// Reused as temporaries by each addBtn call, so after Start they refer only to the last row
    /// created. Each row's listeners capture their own id instead of using these fields.
    /// </summary>
    private GameObject m_playBtnObj;
    private GameObject m_pushBtnObj;
    private GameObject m_txtObj;

    private Button m_playBtn;
    private Button m_pushBtn;
    private Text m_txt;

    public Text m_reqListTxt;
    public GameObject m_reqAllBtnObj;
    private Button m_reqAllBtn;
    public GameObject m_reqClearBtnObj;
    private Button   m_reqClearBtn;

    /// <summary>
    /// Master ids queued by the push buttons, in press order. The same id can appear many times.
    /// </summary>
    List<int> m_pushTickerList = new List<int>();

    // Use this for initialization
    void Start()
    {
        // Rows are added in this order. A type whose id has no master record is skipped, so the
        // panel can end up with fewer rows than calls.
        this.addBtn(UITickerController.eType.BTL_RETURN_TITLE);
        this.addBtn(UITickerController.eType.BTL_MAINTENANCE);
        this.addBtn(UITickerController.eType.BTL_START_BTL);
        this.addBtn(UITickerController.eType.BTL_IN_MEMBER_FIGHT_START);
        this.addBtn(UITickerController.eType.BTL_ADD_MEMBER_FIGHT_START);
        this.addBtn(UITickerController.eType.BTL_ENEMY_BOOST);
        this.addBtn(UITickerController.eType.BTL_MEMBER_YELL);
        this.addBtn(UITickerController.eType.BTL_MEMBER_AREA_CLEAR);
        this.addBtn(UITickerController.eType.BTL_MEMBER_GAME_OVER);
        this.addBtn(UITickerController.eType.BTL_MEMBER_GIVEUP);
        this.addBtn(UITickerController.eType.BTL_MEMBER_DUNGEON_CLEAR);
        this.addBtn(UITickerController.eType.BTL_MEMBER_LOST);
        this.addBtn(UITickerController.eType.BTL_MEMBER_FIGHT_END);
        this.addBtn(UITickerController.eType.BAM_MEMBER_ROOM_IN);
        this.addBtn(UITickerController.eType.BAM_MEMBER_ROOM_OUT);
        this.addBtn(UITickerController.eType.BTL_MEMBER_CHALLENGE_BOSS);
        this.addBtn(UITickerController.eType.BTL_MEMBER_CLEAR_BOSS);
        this.addBtn(UITickerController.eType.BTL_MEMBER_OFFLINE_60SEC);
        this.addBtn(UITickerController.eType.MAP_MEMBER_RESCUE);
        this.addBtn(UITickerController.eType.MAP_MEMBER_START_BTL);
        this.addBtn(UITickerController.eType.MAP_MEMBER_GAME_OVER);
        this.addBtn(UITickerController.eType.MAP_MEMBER_CLEAR_BOSS);
        this.addBtn(UITickerController.eType.MAP_MEMBER_WIN);
        this.addBtn(UITickerController.eType.MAP_RANK50_EXP);
        this.addBtn(UITickerController.eType.MAP_RANK100_EXP);
        this.addBtn(UITickerController.eType.MAP_RANK150_EXP);
        this.addBtn(UITickerController.eType.MAP_ROOM_TIME_LIMIT);
        this.addBtn(UITickerController.eType.HOME_MEMBER_RESCUE);
        this.addBtn(UITickerController.eType.BTL_BATTLER_BONUS);

        // Both queue button objects must carry a Button component; otherwise GetComponent returns
        // null and adding the listener throws.
        m_reqAllBtn = m_reqAllBtnObj.GetComponent<Button>();
        m_reqAllBtn.onClick.AddListener(() =>
        {
            this.ReqAllButton();
        });
        m_reqClearBtn = m_reqClearBtnObj.GetComponent<Button>();
        m_reqClearBtn.onClick.AddListener(() =>
        {
            this.ReqClearButton();
        });
    }
    
    void Update()
    {
        // Rebuilt from scratch every frame. A queue of 3 then 7 shows "3 > 7 > ", and an empty
        // queue shows an empty string.
        string tempStr = string.Empty;
        for (int i = 0; i < m_pushTickerList.Count; i++)
        {
            tempStr += m_pushTickerList[i].ToString() + " > ";
        }
        m_reqListTxt.text = tempStr;
    }

    private void addBtn(UITickerController.eType _type)
    {
        // Converts the enum to its master id, which is used both for the master lookup and as the
        // value the row's buttons pass on.
        int id = UITickerController.GetId(_type);
        MpTickerMasterModel tickerMdl = MasterManager.Instance.GetMpTickerModel(id);
        if (tickerMdl != null)
        {
            // 生成
            GameObject itemObj = GameObject.Instantiate(m_itemObj);
            // The scale is reset to one after parenting so the row keeps its template size under
            // this object.
            itemObj.transform.parent = this.transform;
            itemObj.transform.localScale = new Vector3(1f, 1f, 1f);

            //--アイテム格納用登録
            m_playBtnObj = itemObj.transform.Find("PlayBtn").gameObject;
            m_pushBtnObj = itemObj.transform.Find("PushBtn").gameObject;
            m_txtObj = itemObj.transform.Find("Text").gameObject;

            m_playBtn = m_playBtnObj.GetComponent<Button>();
            m_pushBtn = m_pushBtnObj.GetComponent<Button>();
            m_txt = m_txtObj.GetComponent<Text>();

            string typeStr = string.Empty;
            // A type of 1 to 4 picks a prefix label; any other value leaves it empty. For example,
            // a record with id 5 and type 2 shows "[5]", then the type-2 prefix, then its content.
            switch (tickerMdl.type)
            {
                case 1:
                    typeStr = "(バ):";
                    break;
                case 2:
                    typeStr = "(マ):";
                    break;
                case 3:
                    typeStr = "(バ&マ):";
                    break;
                case 4:
                    typeStr = "(他):";
                    break;
                default:
                    break;
            }
            m_txt.text = "[" + id + "]" + typeStr + tickerMdl.content;
            // Copied into a local declared inside this call so each lambda keeps its own row's id.
            int index = id;
            m_playBtn.onClick.AddListener(() =>
            {
                this.PlayButton(index);
            });
            m_pushBtn.onClick.AddListener(() =>
            {
                this.PushButton(index);
            });
        }
    }

    public void PlayButton(int _index)
    {
        // Maps the id back to its enum and requests that ticker with a zero and four fixed strings
        // as arguments.
        UITickerController.eType type = UITickerController.GetType(_index);
        UITickerController.Request(type, 0, "パラ0", "パラ1", "パラ2", "パラ3");
    }

    public void PushButton(int _index)
    {
        m_pushTickerList.Add(_index);
    }

    /// <summary>
    /// Requests each queued id in order without removing it, so pressing the button again replays
    /// the same sequence.
    /// </summary>
    public void ReqAllButton()
    {
        for (int i = 0; i < m_pushTickerList.Count; i++)
        {
            this.PlayButton(m_pushTickerList[i]);
        }
    }

    public void ReqClearButton()
    {
        m_pushTickerList.Clear();
    }
}
