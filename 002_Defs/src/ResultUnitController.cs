/*
 * Pairs a result pawn with a unit card found among its children. Build passes the unit model to
 * both. Show plays the pawn's entrance, and Open plays the pawn's exit, then the card's entrance,
 * then calls the open handler once.
 */
using UnityEngine;
using System;

public class ResultUnitController : MonoBehaviour {
    System.Action openFinish;

    UnitModel model;
    ResultUnitCardController card;
    ResultPawnController pawn;
    bool isNew;
    DummyPawnType dummyPawnType;
    bool isExplosion;
    protected string pawnPath = "Prefabs/Game/Result/";
    EffectController chargeEfc;
    public int Uid {
        get { return model.Uid; }
    }
    public bool IsNew {
        get { return isNew; }
    }
    public bool HasSoul {
        get { return model.HasBadge; }
    }

    public bool IsDummy {
        get { return dummyPawnType != DummyPawnType.None; }
    }

    public bool IsDummySilver {
        get { return dummyPawnType == DummyPawnType.SilverToGold; }
    }

    public bool IsSuperExplosion {
        get { return dummyPawnType == DummyPawnType.SuperExplosion; }
    }
    public bool IsExplosion {
        get { return isExplosion; }
    }

    public EffectController ChargeEfc {
        get { return chargeEfc; }
        set { chargeEfc = value; }
    }
	void Awake() {
        card = gameObject.GetComponentInChildren<ResultUnitCardController>();
        pawn = gameObject.GetComponentInChildren<ResultPawnController>();
	}

	// Use this for initialization
	void Start () {
    
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void Build(UnitModel model, bool _new, DummyPawnType _dummyPawnType, bool isExplosion) {
        this.model = model;
        isNew = _new;
        dummyPawnType = _dummyPawnType;
        this.isExplosion = isExplosion;
        card.Build(model);
        // The pawn gets the model's first badge when it has one, otherwise null.
        pawn.Build(model.RarityRank, HasSoul ? model.Badges[0] : null, IsDummy, IsDummySilver, isExplosion);
    }

    public void Build(UnitModel model, bool _new) {
        Build(model, _new, DummyPawnType.None, false);
    }

    public void Show(Action m) {
        // The wrapper clears m after calling it, so the callback runs at most once per Show.
        pawn.In(() => { if (m != null) { m(); m = null; } });
    }

    public void Open(Action opend, Action whenCutInStart = null, bool playOpenSe = false) {
        openFinish = opend;
        pawn.Out(() => {
            // The cut-in callback runs for a new unit, or for a unit with a badge while tutorial
            // 1050 is not cleared. It always runs before the card starts showing.
            if (isNew || (model.HasBadge && !TutorialManager.Instance.IsExtTutorialClear(1050))) {
                if (whenCutInStart != null) {
                    whenCutInStart();
                    whenCutInStart = null;
                }
            }
            card.Show(OpenCallBack);
        }, playOpenSe);
    }

    /// <summary>
    /// The handler is cleared after the call, so it fires once per Open.
    /// </summary>
    void OpenCallBack() {
        if (openFinish != null) {
            openFinish();
            openFinish = null;
        }
    }

    public void Jump(Action end = null) {
        pawn.Jump(end);
    }
}
