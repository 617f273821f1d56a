/*
 * Lets the player rearrange a deck by dragging unit icons between formation cells. A press on an
 * enabled cell lifts its icon, and moving the finger drags the icon and marks the other cell under
 * it. Release or cancel drops the icon and swaps it with the marked cell, updating deckFormation
 * and writing it back to the user's Gvm or active deck. Cells map to deck entries through
 * GameUtility.GetUnitPosition with deckFormation, both when Start fills the cells and when
 * CreateUnitAnim spawns animations. The three input handlers share currentUnit, touchOffset and
 * isTouching.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormationEditController : UITouchController
{
    private static readonly string TAG = "FormationEditController";

    /// <summary>
    /// unitObjs and units are parallel arrays. Slot loops index units up to DECK_SLOT_NUM_MAX - 1,
    /// so at least that many cells are needed.
    /// </summary>
    public GameObject[] unitObjs;
    private FormationUnitCellController[] units;
    private FormationUnitCellController currentUnit;
    private UnitFactory unitFactory;
    private BoxCollider touchRange;
    private Camera viewCamera;
    /// <summary>
    /// Holds the animation spawned in each slot and the unit id it was built for, with -1 when the
    /// slot has none. CreateUnitAnim compares against these ids to skip slots that have not
    /// changed.
    /// </summary>
    private GameObject[] unitAnims = new GameObject[DeckModel.DECK_SLOT_NUM_MAX];
    private int[] currentUnitAnims = new int[DeckModel.DECK_SLOT_NUM_MAX];
    private int deckFormation;
    /// <summary>
    /// The world-space gap between the icon and the finger at press time. It is kept during the
    /// drag so the icon does not jump under the finger.
    /// </summary>
    private Vector3 touchOffset = Vector3.zero;
    public float flickSpeed = 0.3f;
    public float flickLength = 40f;
    /// <summary>
    /// Blink clock for the marked target cell, reset to zero whenever a new target is marked.
    /// </summary>
    private float blinkCounter;
    /// <summary>
    /// Re-entry guard set by the press and release handlers while they work; the move handler only
    /// reads it.
    /// </summary>
    private bool isTouching;

    private struct TouchData
    {
        public Vector2 pos;
        public float time;
        public TouchData(Vector2 _pos, float _time)
        {
            pos = _pos;
            time = _time;
        }
    }

    private void Awake()
    {
        // キャッシュ
        units = new FormationUnitCellController[unitObjs.Length];
        for (int i = 0; i < units.Length; i++)
        {
            units[i] = unitObjs[i].GetComponent<FormationUnitCellController>();
        }
        // Bounding collider for the whole editor; presses outside it are ignored.
        touchRange = gameObject.GetComponent<BoxCollider>();
        unitFactory = UnitFactory.Instance;
        for (int i = 0; i < currentUnitAnims.Length; i++)
        {
            currentUnitAnims[i] = -1;
        }
    }

    void Start()
    {

        if (viewCamera == null)
        {
            // The nearest camera on this object or an ancestor wins. Otherwise the tk2d camera,
            // the custom camera and finally Camera.main are tried in that order.
            var currentNode = transform;
            while (currentNode && currentNode.GetComponent<Camera>() == null)
            {
                currentNode = currentNode.parent;
            }
            if (currentNode && currentNode.GetComponent<Camera>() != null)
            {
                viewCamera = currentNode.GetComponent<Camera>();
            }

            if (viewCamera == null && tk2dCamera.Instance)
            {
                viewCamera = tk2dCamera.Instance.ScreenCamera;
            }
            if (viewCamera == null && tk2dCustomCamera.inst)
            {
                viewCamera = tk2dCustomCamera.inst.mainCamera;
            }
            if (viewCamera == null)
            {
                viewCamera = Camera.main;
            }
        }

        // 配置
        if (MenuManager.Instance.IsGvmDeckEdit)
        {
            deckFormation = UserManager.Instance.User.Deck.GvmDeckFormation;
        }
        else
        {
            deckFormation = UserManager.Instance.User.Deck.ActiveDeckFormation;
        }

        StartUnitAnimLoading();
    }

    private void Update()
    {
        if (units == null)
        {
            return;
        }
        if (currentUnit == null)
        {
            return;
        }

        // The dragged cell is skipped and every other marked cell blinks. Alpha = 0.75 + 0.25 *
        // cos(2πt) swings between 1.0 at t = 0 and 0.5 at t = 0.5 s, repeating every second. The
        // counter advances inside the loop, so it advances once per marked cell per frame.
        for (int i = 0; i < units.Length; i++)
        {
            if (units[i] == currentUnit)
            {
                continue;
            }
            if (units[i].Selected)
            {
                blinkCounter += Time.deltaTime;
                float a = Mathf.Cos(blinkCounter * 3.1415926535897932384626433832795f * 2.0f);
                units[i].SetAlpha(0.75f + a * 0.25f);
            }
        }
    }

    private void OnDestroy()
    {
        // unitFactory is set in Awake; while it is null there are no animations to release.
        if (unitFactory == null)
        {
            return;
        }
        for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
        {
            DestroyUnitAnim(i);
        }
    }

    public void Finish()
    {
        // Calls the base OffLock. All three touch handlers ignore input while isLock is set.
        OffLock();
    }

    private void OnEnable()
    {
        // These input events belong to the manager type, so each subscription is paired with a
        // removal in OnDisable. A disabled editor therefore receives no touches.
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
    }

    private void OnDisable()
    {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
    }

    private void OnApplicationPause(bool pause)
    {
        // When the app pauses mid-drag, the icon snaps back to its cell at z = -1 and all marks
        // are cleared without a swap. A resumed touch therefore cannot complete the old drop.
        if (pause)
        {
            if (currentUnit != null)
            {
                Vector3 pos = currentUnit.battleIconObj.transform.localPosition;
                pos.x = pos.y = 0;
                pos.z = -1;
                currentUnit.battleIconObj.transform.localPosition = pos;
                for (int i = 0; i < units.Length; i++)
                {
                    units[i].OnUnselect();
                }
                currentUnit = null;

                isTouching = false;
            }
        }
    }

    private void inputTouchDownEvent(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
        {
            return;
        }
        isTouching = true;
        try
        {
            Ray ray = viewCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
            RaycastHit hit;
            // Presses that miss the editor's box return here; the finally block still clears
            // isTouching.
            if (!touchRange.Raycast(ray, out hit, 100000000))
            {
                return;
            }
            for (int i = 0; i < units.Length; i++)
            {
                // Only the first hit cell in array order counts. A disabled cell ends the search
                // without selecting anything.
                if (units[i].GetComponent<Collider>().Raycast(ray, out hit, 100000000))
                {
                    if (units[i].Disabled)
                    {
                        break;
                    }
                    currentUnit = units[i];
                    Vector3 p = currentUnit.battleIconObj.transform.localPosition;
                    // Lifts the icon 10 units and sets z to -2, in front of the resting z of -1
                    // used when icons are put back.
                    p.y += 10;
                    p.z = -2;
                    currentUnit.battleIconObj.transform.localPosition = p;
                    Vector3 screenPos = new Vector3(pos.x, pos.y, 0);
                    // Hit tests use viewCamera, while icon positions use the dialog manager's
                    // camera.
                    Vector3 targetPosition = DialogManager.Instance.ViewCamera.ScreenToWorldPoint(screenPos);
                    touchOffset = currentUnit.battleIconObj.transform.position - targetPosition;

                    units[i].OnSelect();
                    break;
                }
            }
        }
        finally
        {
            isTouching = false;
        }
    }

    private void inputTouchMoveEvent(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
        {
            return;
        }
        if (currentUnit != null)
        {
            Vector3 screenPos = new Vector3(pos.x, pos.y, 0);
            Vector3 targetPosition = DialogManager.Instance.ViewCamera.ScreenToWorldPoint(screenPos);
            Vector3 p = currentUnit.battleIconObj.transform.position;
            // Only x and y follow the finger; z keeps its lifted value.
            p.x = targetPosition.x + touchOffset.x;
            p.y = targetPosition.y + touchOffset.y;
            currentUnit.battleIconObj.transform.position = p;

            Ray ray = viewCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
            RaycastHit hit;
            for (int i = 0; i < units.Length; i++)
            {
                bool isHit = units[i].GetComponent<Collider>().Raycast(ray, out hit, 100000000);
                // The dragged cell's own frame shows full alpha while the finger is still over it
                // and 0.5 once the finger leaves.
                if (units[i] == currentUnit)
                {
                    if (isHit)
                    {
                        units[i].SetAlpha(1.0f);
                    }
                    else
                    {
                        currentUnit.SetAlpha(0.5f);
                    }
                }
                else
                {
                    if (isHit)
                    {
                        // A newly entered cell is marked and its blink restarts at full alpha. A
                        // cell that is already marked is left alone, so moving within it does not
                        // restart the blink.
                        if (!units[i].Selected)
                        {
                            units[i].Selected = true;
                            units[i].SetAlpha(1.0f);
                            blinkCounter = 0f;
                        }
                    }
                    else
                    {
                        // Leaving a cell clears its mark, so only cells under the finger stay
                        // marked.
                        units[i].OnUnselect();
                    }
                }
            }
        }
    }

    private void inputTouchUpEvent(Vector2 pos)
    {
        // Release and cancel share one ending, so a cancelled touch still swaps if a target was
        // marked.
        inputTouchEnd(pos);
    }

    private void inputTouchCancelEvent(Vector2 pos)
    {
        inputTouchEnd(pos);
    }

    private void inputTouchEnd(Vector2 pos)
    {
        if (isTouching || isLock || !IsTouchOK() || GameManager.Instance.IsPlayTutorial)
        {
            return;
        }
        isTouching = true;
        try
        {
            if (currentUnit != null)
            {
                // The dragged icon returns to the centre of its own cell at z = -1 before any
                // swap.
                Vector3 p = currentUnit.battleIconObj.transform.localPosition;
                p.x = p.y = 0;
                p.z = -1;
                currentUnit.battleIconObj.transform.localPosition = p;
            }

            // The drop target is the first marked cell, in array order, other than the dragged
            // one.
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i] == currentUnit)
                {
                    continue;
                }
                if (units[i].Selected)
                {
                    Swap(currentUnit, units[i]);
                    break;
                }
            }

            for (int i = 0; i < units.Length; i++)
            {
                units[i].OnUnselect();
            }
        }
        finally
        {
            // Both values are cleared even if the swap throws, so the next press starts fresh.
            isTouching = false;
            currentUnit = null;
        }
    }


    /// <summary>
    /// Fills each cell from the deck. Slot i reads deck entry GetUnitPosition(i, deckFormation),
    /// and an INVALID_UID entry disables the cell. Otherwise the cell gets the unit's arrows and
    /// level label, plus a leader mark when i is the leader position.
    /// </summary>
    private void StartUnitAnimLoading()
    {
        UserModel user = UserManager.Instance.User;
        DeckModel deck = user.Deck;

        if (MenuManager.Instance.IsGvmDeckEdit)
        {
            int[] gvmDeck = deck.GvmDeck;
            int gvmDeckLeaderPosition = deck.GetGvmLeaderPosition();
            int gvmDeckFriendPosition = deck.GetGvmFriendPosition();
            List<int> unitIdList = new List<int>();
            for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
            {
                // In Gvm mode the friend position takes the selected member, with the friend mark,
                // instead of a deck entry. When no member converts to a model, the cell is
                // disabled.
                if (i == gvmDeckFriendPosition)
                {
                    UnitModel friendModel = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
                    if (friendModel != null)
                    {
                        units[i].Setup(friendModel, false, true);
                        unitIdList.Add(friendModel.Id);
                    }
                    else
                    {
                        units[i].Disabled = true;
                    }
                    continue;
                }
                int unitIndex = GameUtility.GetUnitPosition(i, deckFormation);
                int unitId = gvmDeck[unitIndex];
                if (unitId == GameUtility.INVALID_UID)
                {
                    units[i].Disabled = true;
                    continue;
                }
                UnitModel unitModel = user.GetUnit(unitId);
                units[i].Setup(unitModel, (i == gvmDeckLeaderPosition), false);
                unitIdList.Add(unitModel.Id);
            }
        }
        else
        {
            int[] activeDeck = deck.ActiveDeck;
            int activeDeckLeaderPosition = deck.GetActiveDeckLeaderPosition();
            List<int> unitIdList = new List<int>();
            // Outside Gvm mode this loop runs over the active deck's length rather than
            // DECK_SLOT_NUM_MAX.
            for (int i = 0; i < activeDeck.Length; i++)
            {
                int unitIndex = GameUtility.GetUnitPosition(i, deckFormation);
                int unitId = activeDeck[unitIndex];
                if (unitId == GameUtility.INVALID_UID)
                {
                    units[i].Disabled = true;
                    continue;
                }
                UnitModel unitModel = user.GetUnit(unitId);
                units[i].Setup(unitModel, (i == activeDeckLeaderPosition), false);
                unitIdList.Add(unitModel.Id);
            }
        }
        // Animations are built only after every cell has been set up.
        CreateUnitAnim();
    }

    private void OnCreateUnitAnim(int id)
    {
        lock (this)
        {
            CreateUnitAnim();
        }
    }
    /// <summary>
    /// Rebuilds the animations for every slot. Here the friend slot is found by its mapped deck
    /// index equalling GVM_FRIEND_SLOT_INDEX. An empty entry or a missing friend destroys that
    /// slot's animation.
    /// </summary>
    public void CreateUnitAnim()
    {
        UserModel user = UserManager.Instance.User;
        if (MenuManager.Instance.IsGvmDeckEdit)
        {
            int[] gvmDeck = user.Deck.GvmDeck;
            for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
            {
                int unitIndex = GameUtility.GetUnitPosition(i, deckFormation);
                if (unitIndex == DeckModel.GVM_FRIEND_SLOT_INDEX)
                {
                    UnitModel friendModel = GameUtility.GvmFriendToUnitModel(MenuManager.Instance.SelectedGvmMember);
                    if (friendModel != null)
                    {
                        CreateUnitAnim(friendModel, i);
                    }
                    else
                    {
                        DestroyUnitAnim(i);
                    }
                    continue;
                }
                int unitId = gvmDeck[unitIndex];
                if (unitId == GameUtility.INVALID_UID)
                {
                    DestroyUnitAnim(i);
                    continue;
                }
                UnitModel model = user.GetUnit(unitId);
                CreateUnitAnim(model, i);
            }
        }
        else
        {
            int[] deck = user.Deck.ActiveDeck;
            for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
            {
                int unitIndex = GameUtility.GetUnitPosition(i, deckFormation);
                int unitId = deck[unitIndex];
                if (unitId == GameUtility.INVALID_UID)
                {
                    DestroyUnitAnim(i);
                    continue;
                }
                UnitModel model = user.GetUnit(unitId);
                CreateUnitAnim(model, i);
            }
        }
    }

    private void CreateUnitAnim(UnitModel model, int slot)
    {
        int id = model.Id;
        // Nothing to do when the same id is already shown in this slot.
        if (currentUnitAnims[slot] == id)
        {
            return;
        }
        DestroyUnitAnim(slot);

        // An id the factory has not cached leaves the slot empty at -1, so a later CreateUnitAnim
        // call can fill it.
        if (!UnitFactory.Instance.CachedKey(id))
        {
            return;
        }

        // The animation is created against the cell's current icon object.
        unitAnims[slot] = unitFactory.CreateUnitAnim(id, true, units[slot].battleIconObj, GameUtility.MENU_UNIT_ANIM_SCALE);
        if (unitAnims[slot] != null)
        {
            AnimationController controller = unitAnims[slot].GetComponent<AnimationController>();
            // A Dir of 1 mirrors the animation.
            controller.Flip = model.Dir == 1;
            SkinnedMeshRenderer r = unitAnims[slot].GetComponent<SkinnedMeshRenderer>();
            r.localBounds = new Bounds(Vector3.zero, new Vector3(120, 120));
        }
        // The id is recorded even if creation returned null, so it is not retried for this slot
        // until the slot is destroyed.
        currentUnitAnims[slot] = id;
    }

    private void DestroyUnitAnim(int slot)
    {
        if (unitAnims[slot] != null)
        {
            unitFactory.DestroyUnitAnim(unitAnims[slot]);
            unitAnims[slot] = null;
        }
        // Resetting to -1 makes the next CreateUnitAnim for this slot rebuild, whatever the id.
        currentUnitAnims[slot] = -1;
    }

    private void Swap(FormationUnitCellController cell1, FormationUnitCellController cell2)
    {
        // Exchanges the two cells' icon objects, parents included, so each cell now holds the
        // other's icon. x and y are then zeroed to centre both icons, while z is kept.
        var t = cell1.battleIconObj.transform.parent;
        cell1.battleIconObj.transform.parent = cell2.battleIconObj.transform.parent;
        cell2.battleIconObj.transform.parent = t;

        var o = cell1.battleIconObj;
        cell1.battleIconObj = cell2.battleIconObj;
        cell2.battleIconObj = o;

        Vector3 p = cell1.battleIconObj.transform.localPosition;
        p.x = p.y = 0;
        cell1.battleIconObj.transform.localPosition = p;
        p = cell2.battleIconObj.transform.localPosition;
        p.x = p.y = 0;
        cell2.battleIconObj.transform.localPosition = p;

        // The new formation comes from the cells' index fields, not their array positions, and is
        // written back to the deck being edited.
        deckFormation = GameUtility.SwapFormation(cell1.index, cell2.index, deckFormation);
        if (MenuManager.Instance.IsGvmDeckEdit)
        {
            UserManager.Instance.User.Deck.SetGvmFormation(deckFormation);
        }
        else
        {
            UserManager.Instance.User.Deck.SetActiveFormation(deckFormation);
        }
        SoundManager.Instance.PlayOK();
    }
}
