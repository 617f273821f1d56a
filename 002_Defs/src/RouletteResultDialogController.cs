/*
 * Shows the login roulette prize and the rewards of upcoming logins. Setup must run before the
 * dialog opens: it reads the user's login bonus, fills one current reward, centres up to nextCount
 * upcoming rewards, and sets both labels. Start creates a hidden star effect per current slot and
 * makes all icons transparent. When ShowedEvent fires, each current item gets a staggered star
 * animation, a scale bounce and a fade-in. The Timeline coroutine then fades in the upcoming
 * rewards and re-enables the button.
 */
using UnityEngine;
using System.Collections;

public class RouletteResultDialogController : UIDialogViewController, IAnimationReceiver {
  private static string TAG = "RouletteResultDialogController";

  public GameObject buttonObj;
  private tk2dUIButton button;
  public GameObject currentLabelObj;
  private tk2dTextMesh currentLabel;
  public GameObject nextLabelObj;
  private tk2dTextMesh nextLabel;

  public GameObject[] currentItemsObj;
  private RewardItemController[] currentItems;
  public GameObject[] nextItemsObj;
  private RewardItemController[] nextItems;

  public GameObject nextItemsRoot;
  private GameObject[] loginStarObjs;

  public AudioClip seBonusLogin;

  // 今回の報酬の数
  private int currentCount;
  // 次回の報酬の数
  private int nextCount;
  [SerializeField]
  private TextLabel textLabel;

  void Awake() {
    button = buttonObj.GetComponent<tk2dUIButton>();
    currentLabel = currentLabelObj.GetComponent<tk2dTextMesh>();
    nextLabel = nextLabelObj.GetComponent<tk2dTextMesh>();
    currentItems = new RewardItemController[currentItemsObj.Length];
    for (int i = 0; i < currentItemsObj.Length; ++i) {
      currentItems[i] = currentItemsObj[i].GetComponent<RewardItemController>();
    }
    nextItems = new RewardItemController[nextItemsObj.Length];
    for (int i = 0; i < nextItemsObj.Length; ++i) {
      nextItems[i] = nextItemsObj[i].GetComponent<RewardItemController>();
    }
  }

  protected override void Start() {
    base.Start();

    textLabel.Setup();
    
    // One star is made for every current slot, but only the first currentCount of them are shown.
    loginStarObjs = new GameObject[currentItemsObj.Length];
    for (int i = 0; i < loginStarObjs.Length; ++i) {
      loginStarObjs[i] = MenuFactory.Instance.CreateLoginStar();
      loginStarObjs[i].transform.parent = currentItemsObj[i].transform.parent;
      loginStarObjs[i].transform.localPosition = currentItemsObj[i].transform.localPosition;
      loginStarObjs[i].transform.localScale = Vector3.one;
      loginStarObjs[i].AddComponent<AnimationEventHandler>();
      loginStarObjs[i].SetActive(false);
      // アイコンも非表示状態にしておく
      AlphaAnimationController alpha = currentItems[i].GetComponent<AlphaAnimationController>();
      alpha.SetAlpha(0.0f);
    }
    // 予告の設定
    for (int i = 0; i < nextItemsObj.Length; ++i) {
      AlphaAnimationController alpha = nextItemsObj[i].GetComponent<AlphaAnimationController>();
      alpha.SetAlpha(0.0f);
    }

    // 表示し終えるまで、タブが効かないようにする
    button.Disable = true;

    // The handler reads currentCount and nextCount when the event fires, so the values set by
    // Setup beforehand are the ones used.
    ShowedEvent += (UIDialogViewController dialog) => {
      for (int i = 0; i < currentCount; ++i) {
        // アニメーション
        int index = i;
        loginStarObjs[i].SetActive(true);
        AnimationController ctrl = loginStarObjs[i].GetComponent<AnimationController>();
        ctrl.AttachReceiver(this);
        AnimationEventHandler aeh = loginStarObjs[i].GetComponent<AnimationEventHandler>();
        // 演出開始まで遅延させる.
        aeh.EventTimer(0.2f * index, () => {
          // 報酬画像のイベント
          ScaleController scaleCtrl = currentItems[index].GetComponent<ScaleController>();
          // The scale goes from 0.5 to 1.5 in 0.25 s, from 1.5 to 1.25 in 0.1 s, then from 1.25 to
          // 1.4 in 0.02 s, ending at 1.4.
          scaleCtrl.StartScaling(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(1.5f, 1.5f, 1.5f), 0.25f, () => {
            scaleCtrl.StartScaling(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(1.25f, 1.25f, 1.25f), 0.1f, () => {
              scaleCtrl.StartScaling(new Vector3(1.25f, 1.25f, 1.25f), new Vector3(1.4f, 1.4f, 1.4f), 0.02f, null);
            });
          });
          // 開始
          ctrl.Play("loginstar");
          AlphaAnimationController alpha = currentItems[index].GetComponent<AlphaAnimationController>();
          alpha.StartAppear(0.25f, null);
          // When the star's animation sends the "clearlight_in" event, the star is destroyed
          // through MenuFactory.
          aeh.AddHandle("clearlight_in", () => {
            MenuFactory.Instance.DestroyLoginStar(ctrl.gameObject);
          });
        });
      }

      SoundManager.Instance.PlayOneShot(seBonusLogin);

      StartCoroutine(Timeline());
    };
  }

  private IEnumerator Timeline() {
    yield return new WaitForSeconds(1.0f);

    // With no upcoming rewards, the button is enabled after the 1 s wait and nothing else fades
    // in.
    if (nextCount == 0) {
      button.Disable = false;
      yield break;
    }

    // The loop is bounded by both nextCount and the slot count, so a larger nextCount cannot index
    // past nextItemsObj.
    for (int i = 0; i < nextCount && i < nextItemsObj.Length; ++i) {
      AlphaAnimationController alpha = nextItemsObj[i].GetComponent<AlphaAnimationController>();
      alpha.StartAppear(0.25f, null);
    }

    button.Disable = false;

    yield break;
  }

  public void Setup() {
    int padding = 120;

    UserModel model = UserManager.Instance.User;
    RouletteBonusModel loginBonus = model.LoginBonus;
    this.nextCount = loginBonus.GetNextNum();
    // Only one current reward is shown: the prize at loginBonus.PrizeIndex.
    this.currentCount = 1;

    int idx = loginBonus.PrizeIndex;
    UnityUtility.Active(currentItems[0].gameObject);
    currentItems[0].Setup( loginBonus.currentList.Reward(idx) );

    for (idx = 0; idx < nextItems.Length; ++idx) {
      if (idx < nextCount) {
        UnityUtility.Active(nextItems[idx].gameObject);
        // The row is centred with 120 spacing. Example: nextCount 3 gives x = -120, 0, 120, and
        // nextCount 2 gives -60, 60.
        nextItems[idx].transform.localPosition
          = new Vector3(-(float)(padding * (this.nextCount - 1)) / 2 + padding * idx,
                         nextItems[idx].transform.localPosition.y,
                         nextItems[idx].transform.localPosition.z);

        nextItems[idx].Setup(loginBonus.nextList.Reward(idx));
      }
      else {
        UnityUtility.Deactive(nextItems[idx].gameObject);
      }
    }

    GameUtility.RewardType wkType = loginBonus.currentList.Type(loginBonus.PrizeIndex);
    this.currentLabel.text =
      StringUtility.GetRewardGetMessage(wkType, loginBonus.currentList.Cnt(loginBonus.PrizeIndex));
    this.currentLabel.Commit();

    int nextNum = loginBonus.GetNextNum();
    // One upcoming reward names its type, two or three use fixed texts, and any other count leaves
    // the label empty.
    switch (nextNum) {
    case 1:
      nextLabel.text = string.Format(StringUtility.ROULETTE_RESULT_NEXT,
        StringUtility.GetRewardName(loginBonus.nextList.Type(0)));
      break;

    case 2:
      nextLabel.text = StringUtility.ROULETTE_RESULT_NEXT2;
      break;

    case 3:
      nextLabel.text = StringUtility.ROULETTE_RESULT_NEXT3;
      break;

    default:
      nextLabel.text = string.Empty;
      break;
    }
    nextLabel.Commit();
  }

  // アニメーション終了イベント
  public void ReceiveMessage(AnimationController ctrl, string tag) {
    // Animation events go to the star's AnimationEventHandler, which runs any handle registered
    // for that tag, such as "clearlight_in".
    AnimationEventHandler aeh = ctrl.gameObject.GetComponent<AnimationEventHandler>();
    if (aeh != null) {
      aeh.Dispatch(tag);
    }
  }

  [System.Serializable]
  class TextLabel {
    public tk2dTextMesh boxLabel;

    public void Setup() {
      UnityUtility.SetText(boxLabel, StringUtility.Dialogs.RouletteResultDialog.BOX_LABEL);
    }
  }
}
