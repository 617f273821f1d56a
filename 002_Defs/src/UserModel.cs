/*
 * Holds one player's client-side state: profile and currency values, gacha and message data, owned
 * units, jewels, book entries and mission completion. The LoadUserModel constructor and Update
 * both copy scalar fields through Renewal and then merge books and units; jewels come in through
 * SetJewels. The units and jewels lists are the source of truth, while unitDic, jewelDic and
 * userSkillDictionary are caches their getters rebuild whenever empty, so each list change clears
 * them. Mission completion is a set of ids kept by the two UpdateMission overloads and read by
 * HasMissionFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユーザ情報クラス
/// </summary>
[Serializable]
public sealed class UserModel
{
  /// <summary>ユーザ名</summary>
  string name;

  /// <summary>ランク</summary>
  int lv;

  /// <summary>現在の経験値</summary>
  long exp;

  /// <summary>現在のランクの経験値</summary>
  long nowLvExp;

  /// <summary>次のランクの経験値</summary>
  long nextLvExp;

  /// <summary>各属性</summary>
  GameUtility.Attr attr;

  /// <summary>コスト上限</summary>
  int costMax;

  /// <summary>所持上限</summary>
  int monMax;

  /// <summary>回復したST</summary>
  int staDrug;

  /// <summary>回復したAP</summary>
  int apDrug;

  /// <summary>コイン</summary>
  long coin;

  /// <summary>賞金コイン</summary>
  long scoin;

  /// <summary>友情ポイント</summary>
  int point;

  /// <summary>魔法石(有料)</summary>
  int mstone;

  /// <summary>魔法石(無料)</summary>
  int reviews;

  /// <summary>スレート</summary>
  int slate;

  /// <summary>バトルチケット所持枚数</summary>
  int vsTicket;

  /// <summary>ローカルメールのメッセージ</summary>
  /// <remarks>ローカルメール = サーバーからクライアントに後で取得するメール</remarks>
  string lmsg;

  /// <summary>NORMALガチャのメッセージ</summary>
  string nLmsg;

  /// <summary>メッセージの日付</summary>
  string nLmsgDate;

  /// <summary>ItemGachaのメッセージ</summary>
  ScrollInfoModel[] imsg;

  /// <summary>GPGガチャのメッセージ</summary>
  string gmsg;

  /// <summary>NORMALガチャのメッセージ</summary>
  string nGmsg;

  /// <summary>メッセージの日付</summary>
  string nGmsgDate;

  /// <summary>イベントガチャのメッセージ</summary>
  string emsg;

  /// <summary>イベント開始日</summary>
  string emsgBegin;

  /// <summary>イベント終了日</summary>
  string emsgEnd;

  /// <summary>無料引き情報</summary>
  GpGachaModel fGacha;

  /// <summary>レアガチャの履歴</summary>
  RareGachaModel rGacha;

  /// <summary>限定レアガチャの情報</summary>
  RareGachaModel rEGacha;

  /// <summary>イベントガチャの情報</summary>
  EventGachaModel[] eGacha;

  /// <summary>限定ガチャ情報</summary>
  EventGachaModel[] eEGacha;

  /// <summary>特殊ガチャ情報</summary>
  ExtraGachaModel[] spGacha;

  /// <summary>期限付きレアモンスター報酬</summary>
  RgeModel rewardRge;

  /// <summary>ぐんぐん報酬</summary>
  RgeModel gvmRge;

  /// <summary>スリープレート予約</summary>
  int[] slateReHis;

  /// <summary>シンクロボーナス</summary>
  SynBonusModel[] synBonuses;

  /// <summary>battlepass購入ボーナスの期限</summary>
  string bpBonusEnd;

  /// <summary>消化済み実績ミッションのid</summary>
  HashSet<int> finished;

  /// <summary>未報酬受け取りの実績ミッション数</summary>
  int unreceivedMissionCount;

  /// <summary>会場の通貨所持枚数
  ///  0: 魔石 1: ConstCoin 
  /// </summary>
  int[] vCogs;

  /// <summary>会場所持回復ドリンク
  ///  0: スタミナドリンク小 1: スタミナドリンク中
  ///  2: アビリティドリンク小 3: アビリティドリンク中
  ///  4: 満タン小 5: 満タン中
  /// </summary>
  int[] vEmbs;

  ///<summary>Books</summary>
  Dictionary<int, UserBookModel> books = new Dictionary<int, UserBookModel>(4096, UnityUtility.IntComparer);

  ///<summary>Units</summary>
  List<UnitModel> units = new List<UnitModel>(4096);

  ///<summary>diction</summary>
  Dictionary<int, UnitModel> unitDic = new Dictionary<int, UnitModel>(4096, UnityUtility.IntComparer);

  ///<summary>スキル保持数ディクショナリ</summary>
  private Dictionary<int, int> userSkillDictionary = new Dictionary<int, int>(4096, UnityUtility.IntComparer);

  //!<summary>Jewels</summary>
  List<JewelModel> jewels = new List<JewelModel>(JewelNumMax);

  //!<summary>jewelDic</summary>
  Dictionary<int, JewelModel> jewelDic = new Dictionary<int, JewelModel>(JewelNumMax, UnityUtility.IntComparer);

  /// <summary>
  /// Used only as the initial capacity of jewels and jewelDic; nothing here limits how many jewels
  /// are held.
  /// </summary>
  private const int JewelNumMax = 128;

  /// <summary>Deck</summary>
  public DeckModel deck = new DeckModel();

  /// <summary>Missions</summary>
  UserMissionModel mission;

  /// <summary>LoginBonus</summary>
  LoginBonusModel loginBonus;

  /// <summary>
  /// CreateCharacter用コンストラクタ
  /// </summary>
  private UserModel() {}
  /// <summary>
  /// CreateCharacter用コンストラクタ
  /// </summary>
  /// <param name="name">ユーザ名</param>
  public UserModel(string name)
  {
    // Only the name is set; finished stays null until an UpdateMission overload runs, so
    // HasMissionFinished needs one of those calls first.
    this.name = name;
  }

  /// <summary>
  /// ログイン用コンストラクタ
  /// </summary>
  public UserModel(LoadUserModel model)
  {
    // Copies every scalar field and builds the mission set before books, units and jewels are
    // merged in.
    Renewal(model);
    if(model.books != null)
    {
      for(int i = 0; i < model.books.Length; ++i)
      {
        UserBookModel book = model.books[i];
        // When the payload lists the same mid twice, the first object stays in the dictionary and
        // its status is only raised, so the greater status wins whatever the order.
        if(books.ContainsKey(book.mid))
        {
          if(books[book.mid].status < book.status)
          {
            books[book.mid].status = book.status;
          }
        }
        else
        {
          books.Add(book.mid, book);
        }
      }
    }

    // user情報をもとにUnitModelを形成し保持
    if(model.units != null)
    {
      for(int i = 0; i < model.units.Length; ++i)
      {
        AddUnitModel unit = model.units[i];
        // AddUnit ignores a uid that is already present, so a repeated muid in the payload keeps
        // its first entry.
        AddUnit(unit);
      }
    }

    // ビースト情報をもとにJewelModelを形成し保持
    if(model.jewels != null)
    {
      // Replaces the jewel list and resets the jewel cache.
      SetJewels(model.jewels);
    }
  }

  /// <summary>
  /// ユーザ名取得/設定
  /// </summary>
  public string Name
  {
    get
    {
      return name;
    }

    set
    {
      name = value;
    }
  }

  /// <summary>
  /// ランク取得/設定
  /// </summary>
  public int Lv
  {
    get
    {
      return lv;
    }

    set
    {
      lv = value;
    }
  }

  /// <summary>
  /// 現在の経験値
  /// </summary>
  public long Exp
  {
    get
    {
      return exp;
    }

    set
    {
      exp = value;
    }
  }

  /// <summary>
  /// 現在のランクエクスプ
  /// </summary>
  public long NowLvExp
  {
    get
    {
      return nowLvExp;
    }

    set
    {
      nowLvExp = value;
    }
  }

  /// <summary>
  /// 次のランクエクスプ
  /// </summary>
  public long NextLvExp
  {
    get
    {
      return nextLvExp;
    }

    set
    {
      nextLvExp = value;
    }
  }

  /// <summary>
  /// ランクの経験値カウントが止まっているか
  /// </summary>
  public bool IsCountStoppedRank
  {
    get
    {
      // True only when there is no next threshold above rank 1: nextLvExp 0 at Lv 1 gives false,
      // at Lv 5 gives true.
      return nextLvExp == 0 && 1 < Lv;
    }
  }

  /// <summary>
  /// 各属性
  /// </summary>
  public GameUtility.Attr Attr
  {
    get
    {
      return attr;
    }
  }

  /// <summary>
  /// コスト上限
  /// </summary>
  public int CostMax
  {
    get
    {
      return costMax;
    }

    set
    {
      costMax = value;
    }
  }

  /// <summary>
  /// 所持上限
  /// </summary>
  public int MonMax
  {
    get
    {
      return monMax;
    }

    set
    {
      monMax = value;
    }
  }

  /// <summary>
  /// 回復したSt
  /// </summary>
  public int StaDrug
  {
    get
    {
      return staDrug;
    }

    set
    {
      staDrug = value;
    }
  }

  /// <summary>
  /// 回復したAp
  /// </summary>
  public int ApDrug
  {
    get
    {
      return apDrug;
    }

    set
    {
      apDrug = value;
    }
  }

  /// <summary>
  /// コイン
  /// </summary>
  public long Coin
  {
    get
    {
      return coin;
    }

    set
    {
      coin = value;
    }
  }

  /// <summary>
  /// 賞金コイン
  /// </summary>
  public long Scoin
  {
    get
    {
      return scoin;
    }

    set
    {
      scoin = value;
    }
  }

  /// <summary>
  /// 友情ポイント
  /// </summary>
  public int Point
  {
    get
    {
      return point;
    }

    set
    {
      point = value;
    }
  }

  /// <summary>
  /// 魔法石(有料)
  /// </summary>
  public int Mstone
  {
    get
    {
      return mstone;
    }

    set
    {
      mstone = value;
    }
  }

  /// <summary>
  /// 魔法石(無料)
  /// </summary>
  public int Reviews
  {
    get
    {
      return reviews;
    }

    set
    {
      reviews = value;
    }
  }

  /// <summary>
  /// スレート
  /// </summary>
  public int Slate
  {
    get
    {
      return slate;
    }

    set
    {
      slate = value;
    }
  }

  /// <summary>
  /// 会場の通貨所持枚数
  ///  0: 魔石 1: ConstCoin
  /// </summary>
  public int[] VCogs
  {
    get
    {
      if(vCogs == null)
      {
        // A null array, whether default or copied from a payload in Renewal, is replaced by three
        // zeros on first read.
        vCogs = new int[3];
      }
      return vCogs;
    }
    set
    {
      vCogs = value;
    }
  }

  /// <summary>
  /// 会場所持回復ドリンク
  ///  0: スタミナドリンク小 1: スタミナドリンク中
  ///  2: アビリティドリンク小 3: アビリティドリンク中
  ///  4: 満タン小 5: 満タン中
  /// </summary>
  public int[] VEmbs
  {
    get
    {
      if(vEmbs == null)
      {
        // Same lazy fallback as VCogs, with six zeros.
        vEmbs = new int[6];
      }
      return vEmbs;
    }
    set
    {
      vEmbs = value;
    }
  }

  /// <summary>
  /// 会場のバトルチケット所持枚数
  /// </summary>
  public int VsTicket
  {
    get
    {
      return vsTicket;
    }
    set
    {
      vsTicket = value;
    }
  }

  /// <summary>
  /// ローカルメールのメッセージ
  /// </summary>
  public string Lmsg
  {
    get
    {
      return lmsg;
    }

    set
    {
      lmsg = value;
    }
  }

  /// <summary>
  /// NORMALガチャのメッセージ
  /// </summary>
  public string NLmsg
  {
    get
    {
      return nLmsg;
    }

    set
    {
      nLmsg = value;
    }
  }

  /// <summary>
  /// NORMALガチャのメッセージの日付
  /// </summary>
  public string NLmsgDate
  {
    get
    {
      return nLmsgDate;
    }

    set
    {
      nLmsgDate = value;
    }
  }

  /// <summary>
  /// ItemGachaのメッセージ
  /// </summary>
  public ScrollInfoModel[] Imsg
  {
    get
    {
      return imsg;
    }

    set
    {
      imsg = value;
    }
  }

  /// <summary>
  /// GPGのメッセージ
  /// </summary>
  public string Gmsg
  {
    get
    {
      return gmsg;
    }

    set
    {
      gmsg = value;
    }
  }

  /// <summary>
  /// NORMALガチャのメッセージ
  /// </summary>
  public string NGmsg
  {
    get
    {
      return nGmsg;
    }

    set
    {
      nGmsg = value;
    }
  }

  /// <summary>
  /// NORMALガチャのメッセージの日付
  /// </summary>
  public string NGmsgDate
  {
    get
    {
      return nGmsgDate;
    }

    set
    {
      nGmsgDate = value;
    }
  }

  /// <summary>
  /// イベントガチャのメッセージ
  /// </summary>
  public string Emsg
  {
    get
    {
      return emsg;
    }

    set
    {
      emsg = value;
    }
  }

  /// <summary>
  /// イベント開始日
  /// </summary>
  public string EmsgBegin
  {
    get
    {
      return emsgBegin;
    }

    set
    {
      emsgBegin = value;
    }
  }

  /// <summary>
  /// イベント終了日
  /// </summary>
  public string EmsgEnd
  {
    get
    {
      return emsgEnd;
    }

    set
    {
      emsgEnd = value;
    }
  }

  /// <summary>
  /// 無料引き情報
  /// </summary>
  public GpGachaModel FGacha
  {
    get
    {
      return fGacha;
    }

    set
    {
      fGacha = value;
    }
  }

  /// <summary>
  /// レアガチャの履歴
  /// </summary>
  public RareGachaModel RGacha
  {
    get
    {
      return rGacha;
    }

    set
    {
      rGacha = value;
    }
  }

  /// <summary>
  /// 限定レアガチャの情報
  /// </summary>
  public RareGachaModel REGacha
  {
    get
    {
      return rEGacha;
    }

    set
    {
      rEGacha = value;
    }
  }

  /// <summary>
  /// イベントガチャの情報
  /// </summary>
  public EventGachaModel[] EGacha
  {
    get
    {
      return eGacha;
    }

    set
    {
      eGacha = value;
    }
  }

  /// <summary>
  /// 限定ガチャ情報
  /// </summary>
  public EventGachaModel[] EEGacha
  {
    get
    {
      return eEGacha;
    }
    set
    {
      eEGacha = value;
    }
  }

  /// <summary>
  /// 特殊ガチャ情報
  /// </summary>
  public ExtraGachaModel[] SpGacha
  {
    get
    {
      return spGacha;
    }
    set
    {
      spGacha = value;
    }
  }

  /// <summary>
  /// 期限付き排出モンスター報酬
  /// </summary>
  public RgeModel RewardRge
  {
    get
    {
      return rewardRge;
    }
    set
    {
      rewardRge = value;
    }
  }

  /// <summary>
  /// ぐんぐん報酬
  /// </summary>
  public RgeModel GvmRge
  {
    get
    {
      return gvmRge;
    }
    set
    {
      gvmRge = value;
    }
  }

  /// <summary>
  /// スリープレート予約
  /// </summary>
  public int[] SlateReHis
  {
    get
    {
      return slateReHis;
    }
    set
    {
      slateReHis = value;
    }
  }

  /// <summary>
  /// シンクロボーナス
  /// </summary>
  public SynBonusModel[] SynBonuses
  {
    get
    {
      return synBonuses;
    }
    set
    {
      synBonuses = value;
    }
  }

  /// Books
  public Dictionary<int, UserBookModel> Books { get { return books; } }

  /// <summary>
  /// battlepass購入ボーナスの期限
  /// </summary>
  public string BpBonusEnd
  {
    get
    {
      return bpBonusEnd;
    }
    set
    {
      bpBonusEnd = value;
    }
  }

  /// <summary>
  /// 実績ミッションの最新データ
  /// </summary>
  public UserMissionModel Mission
  {
    get
    {
      return mission;
    }
    private set
    {
      mission = value;
    }
  }

  /// <summary>ログインボーナス取得/設定</summary>
  public LoginBonusModel LoginBonus
  {
    get
    {
      return loginBonus;
    }

    set
    {
      loginBonus = value;
    }
  }

  public List<UnitModel> Units
  {
    get{ return units;}
  }

  /// UnitModel to Dictionary
  private Dictionary<int, UnitModel> UnitDic
  {
    get
    {
      // An empty cache is rebuilt from units on the next read, and UpdateUnit clears it after each
      // list change. If two units share a Uid, the later one in the list wins.
      if(unitDic.Count == 0)
      {
        for(int i = 0; i < UnitCount; ++i)
        {
          UnitModel unit = units[i];
          unitDic[unit.Uid] = unit;
        }
      }

      return unitDic;

    }
  }

  public int UnitCount
  {
    get{ return units == null ? 0 : units.Count; }
  }

  /// <summary>
  /// 未チェックな実績ミッション数
  /// </summary>
  public int UnreceivedMissionCount
  {
    get{ return unreceivedMissionCount; }
  }

  public bool HasUnit(int uid)
  {
    return UnitDic.ContainsKey(uid);
  }

  public UnitModel GetUnit(int uid)
  {
    // Looks up by uid in the cache, which is rebuilt first if it is empty.
    return UnityUtility.GetValue(UnitDic, uid, null);
  }

  /// UIDs で指定された複数のUnitModelの配列を返す。
  public UnitModel[] GetUnits(int[] uids)
  {
    if(uids == null)
    {
      return null;
    }
    
    // The result is parallel to uids: index i holds GetUnit(uids[i]), so a repeated uid repeats
    // the unit and the length matches the input.
    UnitModel[] ret = new UnitModel[uids.Length];
    for(int i = 0; i < uids.Length; ++i)
    {
      ret[i] = GetUnit(uids[i]);
    }
    return ret;
  }

  /// <summary>
  /// 該当IDのモンスター数をカウントして返す
  /// </summary>
  public int GetUnitCount(int id)
  {
    if(Units == null)
    {
      return 0;
    }
    
    int ret = 0;
    for(int i = 0; i < Units.Count; ++i)
    {
      UnitModel unit = Units[i];
      // Matches the master Id, not the per-unit Uid, so every owned copy of one monster is
      // counted.
      if(unit.Id == id)
      {
        ret++;
      }
    }
    return ret;
  }
  /// <summary>
  /// 該当IDのモンスターたちを Comparer で指定された順序で返す。
  /// </summary>
  public UnitModel[] FindUnitsById(int id, IComparer<UnitModel> comparer = null)
  {
    if(Units == null)
    {
      return new UnitModel[]{};
    }
    
    List<UnitModel> ret = new List<UnitModel>();
    for(int i = 0; i < Units.Count; ++i)
    {
      UnitModel unit = Units[i];
      if(unit.Id == id)
      {
        ret.Add(unit);
      }
    }
    // Without a comparer the units stay in list order; List.Sort is not stable, so units the
    // comparer calls equal may come out in any order.
    if(comparer != null)
    {
      ret.Sort(comparer);      
    }
    return ret.ToArray();
  }

  /// <summary>
  /// Dictionary of user holding skill values
  /// </summary>
  
  public Dictionary<int, int> UserSkillDictionary
  {
    get
    {
      // Counts owned units per skill id, skipping skill 0; units with skills 7, 7 and 3 give {7:
      // 2, 3: 1}. It is built only when empty, and UpdateUnit clears it after each unit change so
      // the next read recounts.
      if(userSkillDictionary == null || userSkillDictionary.Count == 0)
      {
        if(userSkillDictionary == null)
        {
          userSkillDictionary = new Dictionary<int, int>(4096, UnityUtility.IntComparer);
        }

        if(Units != null)
        {
          for(int i = 0; i < Units.Count; i++)
          {
            UnitModel model = Units[i];
            if(model.Skill == 0)
            {
              continue;
            }

            if(userSkillDictionary.ContainsKey(model.Skill))
            {
              userSkillDictionary[model.Skill]++;
            }
            else
            {
              userSkillDictionary.Add(model.Skill, 1); 
            }
          }
        } 
      }
      return userSkillDictionary;
    }
  }

  public UnitModel GetLastUnit()
  {
    // Scans for the largest Uid starting from GameUtility.INVALID_UID, then returns the unit with
    // that Uid; if no Uid exceeds INVALID_UID the result is null.
    int uid = GameUtility.INVALID_UID;

    if(Units == null || Units.Count == 0)
    {
      return null;
    }

    for(int i = 0; i < Units.Count; i++)
    {
      uid = Math.Max(uid, Units[i].Uid);
    }

    if(uid == GameUtility.INVALID_UID)
    {
      return null;
    }

    return GetUnit(uid);
  }

  /// <summary>
  /// Jewels
  /// </summary>
  public List<JewelModel> Jewels {get{ return jewels;}}
  private Dictionary<int, JewelModel> JewelDic
  {
    get
    {
      // Rebuilt from jewels whenever empty; UpdateJewel clears it after each list change, and a
      // later duplicate id overwrites an earlier one.
      if(jewelDic.Count == 0)
      {
        for(int i = 0; i < jewels.Count; ++i)
        {
          JewelModel jewel = jewels[i];
          jewelDic[jewel.id] = jewel;
        }
      }
      return jewelDic;
    }
  }
  
  /// <summary>
  /// Counts distinct jewel ids in the cache, not the sum of their cnt values.
  /// </summary>
  public int JewelCount {get{ return JewelDic.Count; }}
  public bool HasJewel(int jid)
  {
    return JewelDic.ContainsKey(jid);
  }
  
  public JewelModel GetJewel(int jid)
  {
    return UnityUtility.GetValue(JewelDic, jid, null);
  }
  
  /// <summary>
  /// 該当Noのビースト数をカウントして返す
  /// </summary>
  public int GetJewelCount(int jid)
  {
    JewelModel outVal;
    // An id not held gives 0 instead of throwing.
    if(!JewelDic.TryGetValue(jid, out outVal))
    {
      return 0;
    }
    return outVal.cnt;
  }
  
  /// <summary>
  /// Jewel更新
  /// </summary>
  public void SetJewels(JewelModel[] jewels_)
  {
    // Replaces the whole list; the LoadUserModel constructor checks for null first, since AddRange
    // throws ArgumentNullException on a null array.
    jewels.Clear();
    jewels.AddRange(jewels_);
    UpdateJewel();
  }
  
  /// <summary>
  /// Jewelの入手または消費
  /// </summary>
  public void SetJewel(JewelModel jewel_)
  {
    JewelModel outVal = null;
    if(JewelDic.TryGetValue(jewel_.id, out outVal))
    {
      // Sets an absolute count, not a delta: a held jewel with cnt 0 is removed, a held one
      // otherwise takes the new cnt, and an unknown id is added only when cnt is positive.
      if(jewel_.cnt == 0)
      {
        jewels.Remove(outVal);
        UpdateJewel();
      }
      else
      {
        // The cached object is changed in place, so the dictionary stays valid and needs no reset.
        outVal.cnt = jewel_.cnt;
      }
    }
    else if(0 < jewel_.cnt)
    {
      jewels.Add(jewel_);
      UpdateJewel();
    }
  }
  
  public void AddJewel(int id, int cnt)
  {
    JewelModel outVal = null;
    if(JewelDic.TryGetValue(id, out outVal))
    {
      // Saturates at int.MaxValue instead of wrapping: with a held count of int.MaxValue - 5 and
      // cnt 10, int.MaxValue - 10 is smaller than the held count, so it is clamped.
      if(int.MaxValue - cnt < outVal.cnt)
      {
        outVal.cnt = int.MaxValue;
      }
      else
      {
        outVal.cnt += cnt;
      }
    }
    else
    {
      // An id not yet held becomes a new entry, and the cache is reset so the next lookup finds
      // it.
      outVal = JewelModel.Create(id, cnt);
      jewels.Add(outVal);
      UpdateJewel();
    }
  }
  
  public void LostJewel(int id, int cnt)
  {
    JewelModel outVal = null;
    if(JewelDic.TryGetValue(id, out outVal))
    {
      // A count that drops to zero or below removes the entry; holding 3 and losing 5 deletes it.
      outVal.cnt -= cnt;
      if(outVal.cnt <= 0)
      {
        jewels.Remove(outVal);
        UpdateJewel();
      }
    }
    else
    {
      // An id not held is reported through GameUtility.FatalError instead of being ignored.
      GameUtility.FatalError("UserModel", "Lost unexisting jewel:"+ id);
    }
  }
  
  private void UpdateJewel()
  {
    // Reading JewelDic may first rebuild it, then Clear empties it; the result is an empty cache
    // that the next read rebuilds from jewels, so the list must already hold the change.
    JewelDic.Clear();
  }

  /// <summary>
  /// デッキモデルの取得
  /// </summary>
  public DeckModel Deck
  {
    get
    {
      return deck;
    }
  }

  private void Renewal(LoadUserModel model)
  {
    lmsg = model.lmsg;
    nLmsg = model.nLmsg;
    nLmsgDate = model.nLmsgDate;
    imsg = model.imsg;
    gmsg = model.gmsg;
    nGmsg = model.nGmsg;
    nGmsgDate = model.nGmsgDate;
    emsg = model.emsg;
    emsgBegin = model.emsgBegin;
    emsgEnd = model.emsgEnd;
    fGacha = model.fGacha;
    rGacha = model.rGacha;
    rEGacha = model.rEGacha;
    eGacha = model.eGacha;
    eEGacha = model.eEGacha;
    spGacha = model.spGacha;
    name = model.name;
    lv = model.lv;
    exp = model.exp;
    nowLvExp = model.nowLvExp;
    nextLvExp = model.nextLvExp;
    attr = model.attr;
    costMax = model.costMax;
    monMax = model.monMax;
    staDrug = model.staDrug;
    apDrug = model.apDrug;
    coin = model.coin;
    scoin = model.scoin;
    point = model.point;
    mstone = model.mstone;
    reviews = model.reviews;
    slate = model.slate;
    // The server field for the ticket count is named bTicket.
    vsTicket = model.bTicket;
    rewardRge = model.rewardRge;
    gvmRge = model.gvmRge;
    slateReHis = model.slateReHis;
    synBonuses = model.synBonuses;
    bpBonusEnd = model.bpBonusEnd;
    loginBonus = model.loginBonus;
    // These arrays are replaced by reference; if the payload holds null, the VCogs and VEmbs
    // getters allocate zeroed arrays on first read.
    vCogs = model.vCogs;
    vEmbs = model.vEmbs;
    // Rebuilds the finished set from the server's list and takes its unreceived count.
    UpdateMission(model.mission);
  }

  /// <summary>
  /// データの更新
  /// </summary>
  public void Update(LoadUserModel model)
  {
    Renewal(model);
    

    if(model.books != null)
    {
      for(int i = 0; i < model.books.Length; ++i)
      {
        UserBookModel book = model.books[i];
        if(books.ContainsKey(book.mid))
        {
          // Unlike the LoadUserModel constructor, which only raises status, this overwrites it, so
          // a lower status from the server replaces a higher one.
          books[book.mid].status = book.status;
        }
        else
        {
          books.Add(book.mid, book);
        }
      }
    }

    // ユニットデータを更新
    if(model.units != null)
    {
      for(int i = 0; i < model.units.Length; ++i)
      {
        AddUnitModel unit = model.units[i];
        int uid = unit.muid;
        UnitModel exists = GetUnit(uid);
        if(exists != null)
        {
          // Only Exp, Lv, SLv and SubAttrExp are refreshed on a unit already held; other unit
          // values are not touched here.
          exists.Exp = unit.monExp;
          exists.Lv = unit.monLv;
          exists.SLv = unit.monSlv;
          exists.SubAttrExp = unit.attrExps;
        }
        else
        {
          // New muids go through AddUnit, which resets the caches.
          AddUnit(unit);
        }
      }
    }
  }

  /// <summary>
  /// ユニット情報更新
  /// </summary>
  private void UpdateUnit()
  {
    // Reading UnitDic can rebuild it before Clear empties it; both caches end empty and are
    // rebuilt from units on their next read, so call this only after units has changed.
    UnitDic.Clear();
    userSkillDictionary.Clear();
  }

  /// <summary>
  /// 指定デッキのコスト取得
  /// </summary>
  public int GetCost(int deckIndex)
  {
    int ret = 0;
    // Sums Cost over slots 0 to DECK_SLOT_NUM_MAX - 1 of row deckIndex in Deck.Decks; a slot whose
    // uid GetUnit cannot resolve adds nothing.
    for(int j=0; j < DeckModel.DECK_SLOT_NUM_MAX; ++j)
    {
      int uid = Deck.Decks[deckIndex, j];
      UnitModel model = GetUnit(uid);
      if(model != null)
      {
        ret += model.Cost;
      }
    }
    return ret;
  }

  ///指定deckにuidが登録されているか
  public bool IsDecked(int uid, bool withinGvm)
  {
    return Deck.Constains(uid, withinGvm);
  }
  ///指定deckに指定idのユニットが登録されているか
  public bool IsDeckedWithId(int id, bool withinGvm)
  {
    bool ret = false;
    // Walks every uid Deck.ForEach yields for withinGvm and sets ret once one resolves to a unit
    // with master Id id; the walk does not stop early.
    Deck.ForEach(uid =>
    {
      UnitModel unit = GetUnit(uid);
      if(unit != null && unit.Id == id)
      {
        ret = true;
      }
    }, withinGvm);
    return ret;
  }
  /// <summary>
  /// modelsに含まれるモンスターのうち何体がデッキに入っているかを返す
  /// </summary>
  public int GetDeckedCount(UnitModel[] models, bool withinGvm)
  {
    int ret = 0;
    // Counts by Uid through IsDecked; a null models array makes foreach throw
    // NullReferenceException.
    foreach(var model in models)
    {
      if(IsDecked(model.Uid, withinGvm))
      {
        ret++;
      }
    }
    return ret;
  }

  /// <summary>
  /// ユニットの追加
  /// </summary>
  public void AddUnit(UnitModel newUnitModel)
  {
    // 既にあれば登録しない
    if(UnitDic.ContainsKey(newUnitModel.Uid))
    {
      return;
    }
    
    // After the unit is appended, UpdateUnit clears the uid and skill caches so the new unit is
    // visible, then UserManager.Instance.UpdateFilter(false) is called.
    units.Add(newUnitModel);
    UpdateUnit();
    UserManager.Instance.UpdateFilter(false);
  }
  /// <summary>
  /// ユニットの追加
  /// </summary>
  public void AddUnit(AddUnitModel addModel)
  {
    // Maps the payload's muid to uid and its monster fields to the unit's values, then adds it.
    AddUnit(addModel.mid, addModel.muid, addModel.monLv, addModel.monSlv,
           addModel.monExp, addModel.sub1Attr, addModel.sub2Attr, addModel.badges, addModel.equipBadges, addModel.extSlot, addModel.attrExps);
  }

  public void AddUnit(int id, int uid, int lv, int slv, int exp, int sub1Attr, int sub2Attr, List<BadgeModel> badges, int[] equipBadges, int extSlot, int[] subAttrExp = null)
  {
    UnitModel newUnitModel = UnitModel.GetUnitModel(id, uid, lv, slv, exp, sub1Attr, sub2Attr, badges, equipBadges, extSlot, subAttrExp, false);

    AddUnit(newUnitModel);
  }

  /// <summary>
  /// ユニット喪失
  /// </summary>
  public void LostUnit(int uid)
  {
    // An unknown uid is a no-op.
    if(!UnitDic.ContainsKey(uid))
    {
      return;
    }
    
    // The list is copied and rebuilt without any unit carrying this uid, so duplicates of that uid
    // are removed too, and the caches are cleared afterwards.
    UnitModel[] unitsCopy = units.ToArray();
    
    units.Clear();

    for(int i = 0; i < unitsCopy.Length; ++i)
    {
      UnitModel unit = unitsCopy[i];
      if(unit.Uid == uid)
      {
        continue;
      }
      units.Add(unit);
    }
    
    UpdateUnit();
  }

  /// <summary>
  /// 図鑑(ユニット)の解禁状態取得
  /// </summary>
  public bool IsUnitUnlocked(int id)
  {
    if(!books.ContainsKey(id))
    {
      return false;
    }
    // An id missing from books counts as locked; any status other than None counts as unlocked.
    return books[id].status != GameUtility.BookStatus.None;
  }

  /// <summary>
  /// 図鑑(ユニット)の取得状態取得
  /// </summary>
  public bool HasUnitGot(int id)
  {
    if(!books.ContainsKey(id))
    {
      return false;
    }
    // Only status Geted counts as obtained; a missing id gives false.
    return books[id].status == GameUtility.BookStatus.Geted;
  }

  /// <summary>
  /// ユーザー情報のミッションを更新
  /// </summary>
  public void UpdateMission(LoadUserMissionModel loadMission)
  {
    // A null finished list from the server gives an empty set; this overload replaces the set and
    // count outright, with no daily filtering.
    if(loadMission.finished == null)
    {
      finished = new HashSet<int>(UnityUtility.IntComparer);
    }
    else
    {
      finished = new HashSet<int>(loadMission.finished, UnityUtility.IntComparer);
    }

    unreceivedMissionCount = loadMission.unreceivedCnt;
  }

  /// <summary>
  /// ミッションの情報を更新
  /// </summary>
  public void UpdateMission(UserMissionModel mission_, bool partialUpdate)
  {
    // A full update (partialUpdate false) restarts finished from empty and takes the count from
    // AchievedWithoutReceived; a partial update keeps the existing set and only increments the
    // count for ids newly added from Achieved.
    Mission = mission_;
    
    if(!partialUpdate || finished == null)
    {
      finished = new HashSet<int>(UnityUtility.IntComparer);
    }

    for(int i = 0; i < mission.Achieved.Length; ++i)
    {
      UserAchievedMisModel achieved = mission.Achieved[i];

      // Daily missions count only if achieved today according to MenuUtility.IsToday, so earlier
      // daily achievements drop out of finished; non-daily ones are added whatever their date.
      if(!MissionHelper.IsDailyMission(achieved.id) || MenuUtility.IsToday(achieved.AchievedAt))
      {
        // 個別部分更新は、（転送中に）デイリーミッションが日付を跨いでしまったときに発生しうる
        if(finished.Add(achieved.id) && partialUpdate)
        {
          // HashSet.Add returns false for an id already present, so a repeated partial update does
          // not count the same mission twice.
          ++unreceivedMissionCount;
        }
      }
    }

    for(int i = 0; i < mission.Received.Length; ++i)
    {
      UserReceivedMisModel received = mission.Received[i];
      if(!MissionHelper.IsDailyMission(received.id) || MenuUtility.IsToday(received.AchievedAt))
      {
        // Received missions are marked finished but do not change unreceivedMissionCount here.
        finished.Add(received.id);
      }
    }

    if(!partialUpdate)
    {      
      unreceivedMissionCount = mission.AchievedWithoutReceived.Count;
    }
  }

  /// <summary>
  /// 指定IDのミッションが既に完了したかどうかを取得
  /// </summary>
  public bool HasMissionFinished(int missionId )
  {
    // Throws NullReferenceException if no UpdateMission overload has built finished yet.
    return finished.Contains(missionId);
  }
}
