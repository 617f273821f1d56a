using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// トグルグループ（複数选択）を管理を行う
/// </summary>
public class UIToggleGroupController : MonoBehaviour
{
    #region <<inspector>>
    [SerializeField] private Toggle[] toggles;
    [SerializeField] private GameObject target;
    [SerializeField] private string onToggleChangeMessage;
    #endregion <<inspector>>

    // Use this for initialization
    void Start ()
    {
		
	}

    // Update is called once per frame
    void Update ()
    {
        
    }

    /// <summary>
    /// Toggleから受け取るメッセージ
    /// </summary>
    public void ReceiveChangeMessage(int _number)
    {

        // _number is 1-based: toggle 1 is toggles[0].
        int index = _number - 1;
        Toggle toggle = this.toggles[index];
        int value = 0;
        // The sign carries the state, e.g. toggle 3 sends 3 when on and -3 when off. Numbering
        // must start at 1 because 0 cannot carry a sign.
        if(toggle.isOn)value = _number;
        else value = _number * -1;
        this.target.SendMessage(this.onToggleChangeMessage, value);
    }
    
}
