/*
 * Debug buttons share static bit sets indexed by each button's index. A press sets a held bit in
 * dbgbit and a trigger bit in dbgNewTriggerBit; a release clears the held bit. SaveTriggerBit, run
 * from DebugPartsControoler.LateUpdate, moves the trigger bits into dbgOldTriggerBit and clears
 * the new set. As a result, IsTrigger reports a press made during frame N throughout frame N+1
 * until that frame's LateUpdate. IsActive and IsTrigger return false while debug parts are
 * disabled.
 */
using System.Diagnostics;

using UnityEngine;

public class ForDbgerController : MonoBehaviour {
  public static readonly int None = 0;

  private static string TAG = "ForDbgerController";

  // スライス絵文字を参照するので、スライスを変えたときには、ここも合わせて変更する？
  public static readonly int FatalDmg  = 0x01;
  public static readonly int GuardDmg  = 0x02;
  public static readonly int Skill     = 0x03;
  public static readonly int Clear     = 0x04;
  public static readonly int FatalStun = 0x05;
  public static readonly int GuardStun = 0x06;
  public static readonly int PlusAtkCnt= 0x07;
  public static readonly int DispHp    = 0x08;
  public static readonly int DispDamagedHp = 0x09;
  public static readonly int Critical  = 0x0A;
  public static readonly int Dodge     = 0x0B;
  public static readonly int DispStun  = 0x0C;
  public static readonly int FinalDmg99   = 0x0d;
  public static readonly int DispAtk   = 0x0e;
  public static readonly int AtkDmg1   = 0x0f;
  public static readonly int SetHPRate = 0x10;
  public static readonly int HPAdd1    = 0x11;
  public static readonly int HeartGet  = 0x12;
  public static readonly int HpRecoveryAtkUpTurn = 0x13;
  public static readonly int DbgPartsOnOff = 0x14;

  public static int dbgbit;
  public static int dbgOldTriggerBit;   // 今回の帧では処理されており、次の帧で使われるビット（帧全体通じての処理データを任す）
  public static int dbgNewTriggerBit;   // 今回の帧で処理されているビット（Updateが終了した地点でシフトされる）

  public static bool IsActive( int i ) {
    if (GameManager.Instance.EnableDebugParts == false) {
      return false;
    }

    // Example: index 3 (Skill) tests mask 1 << 3 = 8. For an int, C# uses only the low five bits
    // of the shift count, which matches the & 31 used when bits are set.
    return (dbgbit & (1 << i)) > 0;
  }
  public static bool IsTrigger(int i) {
    if (GameManager.Instance.EnableDebugParts == false) {
      return false;
    }

    return (dbgOldTriggerBit & (1 << i)) > 0;
  }

  public int index = None;
  private tk2dSprite sp;

  public GameObject targetObject;
  public GameObject pairTarget;
  public DebugPartsControoler partsRoot;

  void Start() {
    if (GameManager.Instance.EnableDebugParts == false) {
      UnityUtility.Deactive(gameObject);
      return;
    }

    // Each instance's Start clears the whole shared dbgbit, not just its own bit.
    dbgbit = 0;
    sp = GetComponent<tk2dSprite>();
    UpdateSprite(index);
  }

  public void UpdateSprite(int i) {
    // Picks sprite "dialog_b01" while this index's held bit is set and "dialog_b03" otherwise.
    sp.spriteId = sp.GetSpriteIdByName("dialog_b0" + ((dbgbit & (1 << i)) > 0 ? "1" : "3"));
  }

  /// <summary>
  /// The source argument is ignored; the configured index is returned.
  /// </summary>
  public int GetBtnIndex(tk2dButton source) {
    return index;
  }

  public void ButtonDown(int pressedIndex) {
    // DbgPartsOnOffボタンは処理しない
    if (pressedIndex == DbgPartsOnOff) {
      if (partsRoot != null) {
        partsRoot.Show( false );
      }
      return;
    }
    CheckDown(pressedIndex);
  }

  /// <summary>
  /// Because of the Conditional attributes, calls to this method are compiled only when the RELEASE
  /// or DEBUG symbol is defined.
  /// </summary>
  [Conditional("RELEASE"),Conditional("DEBUG")]
  private void CheckDown(int pressedIndex) {
    // Clear sets no bit; it only sends DebugClearMessage to targetObject.
    if (pressedIndex == Clear) {
      if (targetObject != null) {
        targetObject.SendMessage("DebugClearMessage");
      }
      return;
    }

    dbgbit |= 1 << (pressedIndex & 31);
    dbgNewTriggerBit |= 1 << (pressedIndex & 31);   // 処理完了したらシフトする.

    // Pressing this button clears the paired button's held bit if it is set, and refreshes that
    // button's sprite. This keeps the pair from being held together through this press.
    if (pairTarget != null) {
      ForDbgerController attr = pairTarget.GetComponent<ForDbgerController>();
      if (attr != null) {
        if (IsActive(attr.index)) {
          OffBit(attr.index);
          attr.UpdateSprite(attr.index);
        }
      }
    }
    UpdateSprite(pressedIndex);
  }

  public void ButtonUp(int pressedIndex) {
    // DbgPartsOnOffボタンは処理しない
    if (pressedIndex == DbgPartsOnOff) {
      if (partsRoot != null) {
        partsRoot.Show( true );
      }
      return;
    }
    CheckUp(pressedIndex);
  }

  [Conditional("RELEASE"), Conditional("DEBUG")]
  private void CheckUp(int pressedIndex) {
    OffBit(pressedIndex);
    UpdateSprite(pressedIndex);
  }

  // 1ビット削除
  private void OffBit( int index ) {
    // GetBytes(uint.MaxValue) read back as Int32 gives -1, with all bits set.
    int all = System.BitConverter.ToInt32(System.BitConverter.GetBytes(uint.MaxValue), 0);

    // XOR with all bits gives a mask with only this bit cleared. Example: index 2 gives 4 ^ -1 =
    // ~4, which clears bit 2 of dbgbit.
    dbgbit &= (1 << (index & 31)) ^ all; // このbitをOFFにする工程を用意する
  }

  public void Update() {
    if (GameManager.Instance.EnableDebugParts == false) {
      UnityUtility.Deactive( gameObject );
      return;
    }

    // Every frame, calls OffLock on each UITouchController under this object.
    var comps = gameObject.GetComponentsInChildren<UITouchController>();
    foreach (var c in comps) {
      c.OffLock();
    }
  }

  public static void SaveTriggerBit() {
    dbgOldTriggerBit = dbgNewTriggerBit;
    dbgNewTriggerBit = 0;
  }
}
