/*
 * Drives one debug menu row. Setup stores a MenuItemDescription and shows its title, Update
 * refreshes the label from the title delegate each frame, and OnTouch forwards to onTouch when
 * that delegate is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デバッグメニューの個々のアイテム用コントローラ
/// </summary>
public class DebugMenuItemController : MonoBehaviour {

    public GameObject labelObj;

    // --------------------------------------- //
    // Private   
    // --------------------------------------- //

    private UIShadowTextController label;
    private MenuItemDescription desc;

    private void Awake() {
        label = labelObj.GetComponent<UIShadowTextController>();
    }

    /// <summary>
    /// Nothing happens before Setup. After it, the title is re-read every frame so a label can
    /// change at run time.
    /// </summary>
    private void Update() {
        if(desc == null) { return; }

        if(desc.title == null) { return; }
        label.Text = desc.title();
    }

    // --------------------------------------- //
    // Public
    // --------------------------------------- //

    public void Setup(MenuItemDescription _desc) {
        desc = _desc;
        // title is called here without a null check, so the description passed in must have title
        // set.
        label.Text = _desc.title();
    }

    /// <summary>
    /// desc is dereferenced here, so Setup must have run first.
    /// </summary>
    public void OnTouch() {
        if(desc.onTouch != null) {
            desc.onTouch();
        }

    }

}
