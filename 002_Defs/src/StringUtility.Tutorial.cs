public static partial class StringUtility
{
	#region tutorial文字
	/// <summary>
	/// Groups the tutorial text as static readonly fields under StringUtility.Tutorial. They are
	/// set once, in the order they are written, when this nested class is first initialized. A
	/// field's initializer can therefore only rely on fields of this class declared above it. Most
	/// topics follow a TITLE / EXPLAIN1 / EXPLAIN2 triple, where EXPLAIN2 holds either a second
	/// block of text or string.Empty.
	/// </summary>
	public static class Tutorial
	{
		// チュートリアルで使用する
		public static readonly string TUTORIAL_SELECT_HAND_TITLE = "持ち手設定";
		/// <summary>
		/// Line breaks are embedded as \n escapes. The "\n\n" pair leaves one blank line before the
		/// closing note. That note begins with a caret sequence, which C# treats as ordinary
		/// characters and stores literally.
		/// </summary>
		public static readonly string TUTORIAL_SELECT_HAND_MSG = "本アプリは持ち手を設定する事で\n快適にプレイする事が出来ます。\nご自身の持ち手を選択して下さい。\n\n^2持ち手の設定はゲーム内オプションで\nいつでも変更可能です";
		/// <summary>
		/// The left and right choices are two separate fields rather than an array. Each label can
		/// be placed on its own control, and neither depends on an index.
		/// </summary>
		public static readonly string TUTORIAL_SELECT_HAND_LEFT = "左持ち";
		public static readonly string TUTORIAL_SELECT_HAND_RIGHT = "右持ち";
		public static readonly string TUTORIAL_SELECT_NOT_MOVE_UNIT = "今回はもう一体のモンスターを\n動かすんだ";

		/// <summary>
		/// A one-element array. The three pieces join into a single element, so the Length is 1.
		/// The "\n" between the two sentences puts the second sentence on its own line.
		/// </summary>
		public static readonly string[] TUTORIAL_RECOVERY_DEAD = new string[] { "モンスターのHPが0になると\n戦闘不能になるから注意するんだ" + "\n" + "今回は特別に復活させるぞ" };//死亡したら復活をすると

		/// <summary>
		/// Holds nine entries. Entries 0 and 1 are the same greeting text, so the first two pages
		/// of the opening sequence show the same heading over different body text.
		/// </summary>
		public static readonly string[] TUTORIAL_FIRST_TITLE = new string[] {
			"召喚士の世界へようこそ",
			"召喚士の世界へようこそ",
			"モンスターの移動と攻撃",
			"攻撃とコンボ",
			"HPについて",
			"ダンジョンの流れ",
			"育成と進化",
			"レアガチャで召喚しよう！",
			"ダンジョンへいこう！"
		};
		/// <summary>
		/// Also holds nine entries, the same count as the titles above and the button labels below.
		/// Entries at the same index match by content: index 2, titled for movement and attack,
		/// explains the blue and red arrows. Inserting a page in only one of the three arrays
		/// shifts every later index and breaks that match.
		/// </summary>
		public static readonly string[] TUTORIAL_FIRST_EXPLAIN = new string[] {
			"サモンズボーダーよ！よく来てくれた！\n\nこの世界は黒き霧におおわれ、各地でモンスター達\nが暴れまわり、平和だった地は混沌と化している",
			"モンスターを召喚し操る力をもつ\nキミの力を貸してくれないだろうか\n\n君の好きな属性のモンスターを選んでくれ",
			"青い矢印を持つのが自分のモンスターで\n赤い矢印を持つモンスターは敵になるぞ\nこの矢印は移動できる方向であり攻撃できる\n方向でもあるんだ！動かずその場で攻撃\nしたいときは味方モンスターをダブルタップ！",
			"モンスターは矢印の方向にいる敵に対して\n攻撃することができるんだ\n\nまた複数のモンスターで囲むとコンボが発生\n強力な攻撃を与えることができるぞ！",
			"全てのモンスターにはHPゲージがあり、\n攻撃を受けて0%になると戦闘不能になって\nしまうのでHP量には気を付けよう！",
			"敵のモンスター全てを戦闘不能にすると\n次のエリアに進めるぞ\n最後のエリアにはボスが待ち受けているんだ\nボスを倒せばクリアだ！",
			"手に入れたモンスターは他のモンスターを\n素材にして育成するとレベルを上げて強化できるぞ！\n\nレベルMAXになると進化してさらに強くなる\nものもいるので、進化素材のモンスターを集めよう！",
			"「レアガチャ」で光結晶を使って召喚！\n強力なモンスターを手に入れよう！\n\nレアガチャには普通では手に入らない強力な\nモンスターがたくさんいるぞ！",
			"とても強力なモンスターを手に入れたな！\n\nこのモンスターを編成にセットして\nダンジョンをプレイしてくれ！"        
		};
		
		/// <summary>
		/// Reads NEXT and OK from the enclosing StringUtility class. The array holds whatever those
		/// fields refer to when this nested class's statics are set up. OK sits at indexes 1, 7 and
		/// 8. Index 1 is the page that asks the player to pick an attribute, 7 is the rare-gacha
		/// page and 8 is the last page. Every other index gets NEXT.
		/// </summary>
		public readonly static string[] TUTORIAL_FIRST_BUTTON_LABEL = new string[]
		{
			StringUtility.NEXT,
			StringUtility.OK,
			StringUtility.NEXT,
			StringUtility.NEXT,
			StringUtility.NEXT,
			StringUtility.NEXT,
			StringUtility.NEXT,
			StringUtility.OK,
			StringUtility.OK
		};

		/// <summary>
		/// A composite format string with one placeholder.
		/// string.Format(TUTORIAL_SELECT_UNIT_MESSAGE, "X") yields "X でよろしいですか?". A literal brace
		/// added to this text would have to be doubled, as {{ or }}, or formatting would throw a
		/// FormatException.
		/// </summary>
		public static readonly string TUTORIAL_SELECT_UNIT_MESSAGE = "{0} でよろしいですか?";
		/// <summary>
		/// The number 5 is plain text inside the literal. Nothing in this field links it to a
		/// numeric value, so a change to the amount has to be made by editing this string.
		/// </summary>
		public static readonly string TUTORIAL_GIVE_STONE_EXPLAIN = "今回は特別に光結晶を5個プレゼントするぞ！\n\n早速ガチャへいこう！";

		/// <summary>
		/// A one-element array built from four pieces. The "\n" after each of the first two
		/// sentences breaks the line. The "\n\n" before the last sentence adds a blank line.
		/// </summary>
		public static readonly string[] TUTORIAL_GACHA_NOT_AVAILABLE = new string[]{"今うまくモンスターを召喚できないようだ！" + "\n" + "あとでモンスターを召喚してくれないか" + "\n\n" + "さきにダンジョンをプレイしてくれ！"};//もし召喚できないとき

		public static readonly string TUTORIAL_NAME_INPUT_TITLE = "名前入力";
		public static readonly string TUTORIAL_NAME_INPUT_EXPLAIN = "冒険者の名前を入力してください。";
		/// <summary>
		/// Starts with the same literal caret sequence used in other notes in this class, followed
		/// by a sentence wrapped in ※ marks.
		/// </summary>
		public static readonly string TUTORIAL_NAME_INPUT_EXPLAIN2 = "^02※名前は後で変更可能です※";

		/// <summary>
		/// Concatenation gives "それでは  早速次のダンジョンに\n挑戦するんだ", with two spaces after the first word. It
		/// is a one-element array like the other single-message arrays.
		/// </summary>
		public static readonly string[] TUTORIAL_FINISH = new string[]{"それでは" + "  " +  "早速次のダンジョンに\n挑戦するんだ"};//おわり


		//バトルチケット入手のチュートリアル
		public static readonly string[] TUTORIAL_BATTLE_TICKET_01 = new string[]
		{
			"VSチケットを入手したな" + "\n" + 
			"VSチケットはランキングバトルで" + "\n" + 
			"利用できるぞ"
			,
			"ランキングバトルでは" + "\n" + 
			"モンスター育成に役立つ" + "\n" + 
			"モンスターを手に入れることができるぞ"
			,
			"VSチケットはランキングバトルでしか" + "\n" + 
			"利用できないので手に入れたら\n積極的に参加してみるんだ"
		};

		/// <summary>
		/// Has a single entry. Its Length is 1 like the other one-message arrays, even though the
		/// name carries a _02 suffix.
		/// </summary>
		public static readonly string[] TUTORIAL_TECHNICAL_DUNGEON_02 = new string[]
		{
			"さらなるテクニカルダンジョンが解放されました。"
		};

		/// <summary>
		/// 挑戦ダンジョンの解放のチュートリアル
		/// </summary>
		public static readonly string[] TUTORIAL_CHALLENGE_DUNGEON_01 = new string[]
		{
			"こんにちは！\n" + "サモンズボードの師範を目指して\n" + "修行中の「師範代」です♪",
			"すごく頑張っているあなたに\n" + "私の道場をご紹介しちゃいます！"
		};
		/// <summary>
		/// Continues TUTORIAL_CHALLENGE_DUNGEON_01 with two more messages. Each top-level comma
		/// separates one element, so the "+"-joined pieces inside an element form one message. Both
		/// arrays have Length 2.
		/// </summary>
		public static readonly string[] TUTORIAL_CHALLENGE_DUNGEON_02 = new string[]
		{
			"ここではサモンズボードの色々な知識を\nお勉強できるんです！",
			"フロアをクリアすると" + "\n" + "素敵なごほうびがもらえることも！？" + "\n" + "あなたの入門お待ちしてます♪"
		};

		/// <summary>
		/// Two identical titles, one for each entry of TUTORIAL_TRADE_EXPLAIN at the same index.
		/// Index 0 goes with the crystal exchange text and index 1 with the dungeon permit text.
		/// </summary>
		public static readonly string[] TUTORIAL_TRADE_TITLE = new string[]
		{
			"ショップに新機能が追加！",
			"ショップに新機能が追加！"
		};
		/// <summary>
		/// The comma after the second element is a trailing comma that C# allows in array
		/// initializers. It adds no element, so the array still has two entries and keeps the same
		/// length as TUTORIAL_TRADE_TITLE.
		/// </summary>
		public static readonly string[] TUTORIAL_TRADE_EXPLAIN = new string[]
		{
			"「サモンクリスタル交換所」が追加されたぞ！" + "\n" + 
			"モンスターを売却して入手できる" + "\n" +
			"サモンクリスタルで、ほしいものをGETしよう！",
			"「ダンジョン入坑許可所」が追加されたぞ！" + "\n" +
			"コインを使ってプレイしたいダンジョンを" + "\n" +
			"開放しよう！",
		};

		//プレミアムガチャ解放チュートリアル
		public static readonly string TUTORIAL_PREMIUM_GACHA_TITLE = "プレミアムガチャを引こう！";
		/// <summary>
		/// The source line breaks between the + operands are not part of the value. Only the "\n"
		/// pieces break lines, so the result is five lines. The caret-prefixed note is the last of
		/// them.
		/// </summary>
		public static readonly string TUTORIAL_PREMIUM_GACHA_EXPLAIN = "プレイヤーランクが100になった時と" + "\n" +
																"プレイ日数が7日になった時に1回ずつ引けるぞ！" + "\n" +
																"一度もGETしたことのないガチャモンスターを" + "\n" +
																"必ず引けるんだ！詳しくはミッションで確認しよう！" + "\n" +
																"^02※すべてGETしたことがある場合は重複します※";

		//探索解放のチュートリアル①
		public static readonly string TUTORIAL_EXPLORE1_TITLE = "探索でお宝ゲット！";
		/// <summary>
		/// Four lines joined by "\n". The last line is a parenthesised caution behind the same
		/// literal caret sequence. EXPLAIN2 for this topic is empty.
		/// </summary>
		public static readonly string TUTORIAL_EXPLORE1_EXPLAIN1 = "モンスターを探索に出すと" + "\n" +
																"お宝を持ち帰ってくるぞ！" + "\n" +
																"さらに探索に出たモンスターは経験値を得るぞ" + "\n" +
																"^02(探索は中断できないので注意しよう)";

		 /// <summary>
		 /// Set to string.Empty, so this topic supplies no second block of text.
		 /// </summary>
		 public static readonly string TUTORIAL_EXPLORE1_EXPLAIN2 = string.Empty;

		//探索解放のチュートリアル②
		public static readonly string TUTORIAL_EXPLORE2_TITLE = "探索でお宝ゲット！";
		/// <summary>
		/// Shares the title text of the first exploration topic, so the two topics appear under the
		/// same heading.
		/// </summary>
		public static readonly string TUTORIAL_EXPLORE2_EXPLAIN1 = "長時間の探索、レア度の高いモンスターを" + "\n" +
																"探索させると持ち帰る物の数や質が上がるぞ！" + "\n" +
																"「モンスター」タブから「モンスター探索」を" + "\n" +
																"選択して探索を活用しよう！";

		public static readonly string TUTORIAL_EXPLORE2_EXPLAIN2 = string.Empty;

		// ランクアップ後に発生する初心者ボーナスの説明
		public static readonly string TUTORIAL_NOVICE_BONUS1_TITLE = "初心者ボーナス発生";
		/// <summary>
		/// The literal "\n\n" leaves a blank line after the first sentence. The text covers rank 50
		/// and rank 100, and the next field continues with ranks 101 to 150.
		/// </summary>
		public static readonly string TUTORIAL_NOVICE_BONUS1_EXPLAIN1 = "初心者ボーナスを活用しよう！" + "\n\n" +
																	"ランクが50まではスタミナ消費量が半分に、\nランク100まではさらにダンジョンでの\n獲得経験値が3倍になるぞ！";

		/// <summary>
		/// Continues the previous field. Together they describe three rank bands: up to 50, up to
		/// 100, and 101 to 150.
		/// </summary>
		public static readonly string TUTORIAL_NOVICE_BONUS1_EXPLAIN2 = "ランク101から150まではダンジョンでの\n獲得経験値が2倍になるんだ！";

		// 経験値取得とランク上昇の説明
		public static readonly string TUTORIAL_NOVICE_BONUS2_TITLE = "初心者ボーナス発生";
		/// <summary>
		/// All the line breaks here are \n escapes inside one literal, not separate "\n" pieces.
		/// The resulting value takes the same form either way.
		/// </summary>
		public static readonly string TUTORIAL_NOVICE_BONUS2_EXPLAIN1 = "経験値を取得してランクを上げると、\n強いモンスターを編成に入れたり、\nスタミナの最大値が増えることによって沢山の\nダンジョンに挑戦できるようになるぞ！";

		public static readonly string TUTORIAL_NOVICE_BONUS2_EXPLAIN2 = string.Empty;

		// メール機能解放
		public static readonly string TUTORIAL_MAIL_TITLE = "お知らせを確認しよう！";
		/// <summary>
		/// Mixes a \n escape inside the first literal with separate "\n" pieces. The last line is a
		/// parenthesised note behind the caret sequence and states a limit of 100 as plain text.
		/// </summary>
		public static readonly string TUTORIAL_MAIL_EXPLAIN1 = "「お知らせ」では、運営からの大事なメッセージや\n報酬などを受け取ることができるぞ！\n" + 
																"受け取り期限がある場合があるので注意しよう！" + "\n" +
																"^02(お知らせは最大で100件保存されるぞ)";
		public static readonly string TUTORIAL_MAIL_EXPLAIN2 = string.Empty;

		// ミッション機能解放
		public static readonly string TUTORIAL_MISSION_TITLE = "ミッションで報酬ゲット！";
		public static readonly string TUTORIAL_MISSION_EXPLAIN1 = "ミッションに書かれている条件を達成すると" + "\n" +
																"報酬をゲットできるぞ！" + "\n" +
																"期間限定の特別な報酬もあるので" + "\n" +
																"追加されたら挑戦しよう！";
		public static readonly string TUTORIAL_MISSION_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_SOUL_TITLE = "ソウルでモンスターを強化！";
		/// <summary>
		/// "\n\n" separates the opening sentence from the two-line explanation.
		/// </summary>
		public static readonly string TUTORIAL_SOUL_EXPLAIN1 = "ソウルはモンスターを強化できるぞ！" + "\n\n" +
																"ソウルを持ったモンスターを育成素材にすると" + "\n" +
																"別のモンスターに引き継ぐことができるんだ";
		public static readonly string TUTORIAL_SOUL_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_SOUL2_TITLE = "ソウルを引き継ごう！";
		/// <summary>
		/// This topic fills both EXPLAIN1 and EXPLAIN2, unlike TUTORIAL_SOUL_EXPLAIN2, which is
		/// empty.
		/// </summary>
		public static readonly string TUTORIAL_SOUL2_EXPLAIN1 = "ソウルを持ったモンスターを育成の素材に選ぶと" + "\n" + "ソウルを引き継ぐことができるんだ！";
		public static readonly string TUTORIAL_SOUL2_EXPLAIN2 = "ソウルを持ったモンスターを素材にして" + "\n" +
																"好きなモンスターに引き継がせよう！";

		public static readonly string TUTORIAL_SOUL3_TITLE = "ソウルを装備しよう！";
		/// <summary>
		/// Names a menu entry in 「」 brackets. The text is fixed, so it has to be edited by hand if
		/// that label's wording changes.
		/// </summary>
		public static readonly string TUTORIAL_SOUL3_EXPLAIN1 = "引き継いだソウルは、モンスター詳細画面に" + "\n" + "ある「ソウル装備」を選択すると装備できるぞ";
		public static readonly string TUTORIAL_SOUL3_EXPLAIN2 = "引き継いだソウルがある場合は装備させよう！";

		//ガチャチュートリアル
		public static readonly string TUTORIAL_GP_GACHA_TITLE = "GPガチャでモンスターゲット！";
		/// <summary>
		/// Four lines. The slashes in the third line are literal characters in the text.
		/// </summary>
		public static readonly string TUTORIAL_GP_GACHA_EXPLAIN1 = "GPを使うと様々なモンスターを無料で" + "\n" + 
																"召喚できるぞ！" + "\n" + 
																"GPはログインボーナス/探索/ランキング" + "\n" + 
																"バトルなどでゲットできるので集めよう！";
		public static readonly string TUTORIAL_GP_GACHA_EXPLAIN2 = string.Empty;

		//ランキングバトルのチュートリアル
		public static readonly string TUTORIAL_RANKING_TITLE = "ランキングバトルに挑戦しよう！";
		/// <summary>
		/// Four lines that name the 「ランバト」 shortcut and two terms, VS tickets and BP, which
		/// TUTORIAL_RANKING_REWARD_EXPLAIN1 below also uses.
		/// </summary>
		public static readonly string TUTORIAL_RANKING_EXPLAIN1 = "「ランバト」では期間限定で開催中の" + "\n" +
																"ランキングバトルに挑戦できるんだ！" + "\n" +
																"VSチケットを持っていたら、BETして" + "\n" +
																"他の冒険者と戦い、BPを集めよう！";
		public static readonly string TUTORIAL_RANKING_EXPLAIN2 = string.Empty;

		//ランキングバトルのチュートリアル
		public static readonly string TUTORIAL_RANKING_REWARD_TITLE = "ランキングバトルの報酬";
		/// <summary>
		/// The first literal carries its own \n, so the text runs to four lines in total.
		/// </summary>
		public static readonly string TUTORIAL_RANKING_REWARD_EXPLAIN1 = "BPを獲得すると累計によってクラスが上がり\n豪華なクラス報酬がもらえるぞ！" + "\n" +
																"また、BPの累計によってランキングも上がり、" + "\n" +
																"期間終了時の順位で特別な報酬も貰えるんだ！";
		public static readonly string TUTORIAL_RANKING_REWARD_EXPLAIN2 = string.Empty;

		//VSチケットのチュートリアル
		public static readonly string TUTORIAL_VS_TICKET_TITLE = "VSチケットについて";
		/// <summary>
		/// Four lines. The second names a dungeon in 「」 brackets.
		/// </summary>
		public static readonly string TUTORIAL_VS_TICKET_EXPLAIN1 = "VSチケットは毎週土日に開催される" + "\n" +
																"「バトチケダンジョン」で沢山入手できるぞ！" + "\n" +
																"ランキングバトルでしか使用しないものなので" + "\n" +
																"手に入れたら積極的に挑戦しよう！";
		public static readonly string TUTORIAL_VS_TICKET_EXPLAIN2 = string.Empty;

		//BPフィーバーのチュートリアル
		public static readonly string TUTORIAL_BP_FEVER_TITLE = "BPフィーバー発生";
		/// <summary>
		/// The figures 20%, 5 and 10 are plain text. A "\n\n" splits the trigger condition from the
		/// reward and retry lines.
		/// </summary>
		public static readonly string TUTORIAL_BP_FEVER_EXPLAIN1 = "スタミナが20%以下でダンジョンをクリアすると" + "\n" +
																"1日1回限定で「BPフィーバー」が発生するぞ" + "\n\n" +
																"勝利すると5倍のBPとGPが手に入るんだ！" + "\n" + 
																"失敗しても10分以内であれば再挑戦できるぞ";
		public static readonly string TUTORIAL_BP_FEVER_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_TITLE = "ギルドに入ろう！";
		/// <summary>
		/// "\n\n" leaves a blank line after the first sentence. The two 「」 names match the topics
		/// covered by the later guild fields.
		/// </summary>
		public static readonly string TUTORIAL_GUILD_EXPLAIN1 = "他の冒険者とチームを組むのがギルドだ" + "\n\n" + 
																"ギルドに入ると「モンスター討伐」と" + "\n" +
																"「ギルド強化」が行えるぞ！";
		public static readonly string TUTORIAL_GUILD_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_REWARD_TITLE = "ギルド報酬";
		/// <summary>
		/// Two paragraphs separated by "\n\n". The first covers the raid reward and the second the
		/// guild ranking reward.
		/// </summary>
		public static readonly string TUTORIAL_GUILD_REWARD_EXPLAIN1 = "モンスター討伐では、討伐開催中に倒した" + "\n" +
																"モンスターの数に応じて報酬が貰えるんだ" + "\n\n" +
																"ランキングバトルでも全員のBPが多いと" + "\n" +
																"ギルドランキングで報酬が貰えるぞ！";
		public static readonly string TUTORIAL_GUILD_REWARD_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_BONUS_TITLE = "ギルド強化の内容";
		/// <summary>
		/// Four lines joined by "\n".
		/// </summary>
		public static readonly string TUTORIAL_GUILD_BONUS_EXPLAIN1 = "ギルド強化では、BPを使ってメンバー全員の" + "\n" +
																"モンスターのHP、攻撃力、クリティカル率を" + "\n" +
																"強化することができるんだ！" + "\n" +
																"モンスターを強くするためにもギルドに入ろう！";
		public static readonly string TUTORIAL_GUILD_BONUS_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_GROW_TITLE = "ギルド強化をしよう！";
		/// <summary>
		/// Four lines. They name a menu entry and the BP resource.
		/// </summary>
		public static readonly string TUTORIAL_GUILD_GROW_EXPLAIN1 = "ギルド一覧の中の「ギルド強化」を選ぶと" + "\n" + 
																"ギルド強化が行えるぞ！" + "\n" + 
																"ランキングバトルで獲得した「BP」を使って" + "\n" +
																"強化するんだ";
		public static readonly string TUTORIAL_GUILD_GROW_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_BP_TITLE = "ギルドBPについて";
		/// <summary>
		/// Four lines describing how guild BP is summed and what it is used for.
		/// </summary>
		public static readonly string TUTORIAL_GUILD_BP_EXPLAIN1 = "ギルドメンバー全員が獲得したBPを" + "\n" +
																"合計したものがギルドBPとなるんだ" + "\n" +
																"これが多いほどギルド順位が上がり" + "\n" +
																"より良い報酬が貰えるぞ！";
		public static readonly string TUTORIAL_GUILD_BP_EXPLAIN2 = string.Empty;

		//ギルドバトルのチュートリアル
		public static readonly string TUTORIAL_GUILD_LEVEL_TITLE = "ギルドレベルについて";
		/// <summary>
		/// Four lines.
		/// </summary>
		public static readonly string TUTORIAL_GUILD_LEVEL_EXPLAIN1 = "ギルド強化を行うとギルドレベルが上がるぞ！" + "\n" +
																"ギルドレベルが上がるとより多くの人を" + "\n" +
																"入れることが出来るようになるんだ" + "\n" +
																"ギルド強化で最強のギルドを目指そう！";
		public static readonly string TUTORIAL_GUILD_LEVEL_EXPLAIN2 = string.Empty;

		//レイド機能のチュートリアル
		public static readonly string TUTORIAL_RAID_TITLE = "モンスター討伐に挑戦しよう！";
		/// <summary>
		/// Four lines.
		/// </summary>
		public static readonly string TUTORIAL_RAID_EXPLAIN1 = "モンスター討伐ではギルドの中から1人選び" + "\n" +
																"モンスターを借りることができるぞ" + "\n" +
																"借りたモンスターはリーダースキルの効果が" + "\n" +
																"発動するので編成が強くなるように選ぼう！";
		public static readonly string TUTORIAL_RAID_EXPLAIN2 = string.Empty;

		//新機能の報酬ボックスのチュートリアル
		public static readonly string TUTORIAL_SLATE1_TITLE = "石版のかけらで報酬ゲット！";
		/// <summary>
		/// Two lines joined by a single "\n".
		/// </summary>
		public static readonly string TUTORIAL_SLATE1_EXPLAIN1 = "集めた石版のかけらの数に応じて" + "\n" + "報酬を受け取ることができるんだ！";
		public static readonly string TUTORIAL_SLATE1_EXPLAIN2 = string.Empty;

		//新機能の報酬ボックスのチュートリアル
		public static readonly string TUTORIAL_SLATE2_TITLE = "石版のかけらで報酬ゲット！";
		/// <summary>
		/// All pieces sit on one source line but still yield four lines through the "\n"
		/// separators.
		/// </summary>
		public static readonly string TUTORIAL_SLATE2_EXPLAIN1 = "石版のかけらはダンジョン内で" + "\n" + "落ちていることがあるぞ！" + "\n" + "敵に取られると破壊されてしまうので" + "\n" + "敵より先に入手しよう";
		public static readonly string TUTORIAL_SLATE2_EXPLAIN2 = string.Empty;

		/// <summary>
		/// TUTORIAL_STUN1_TITLE and TUTORIAL_STUN2_TITLE hold the same text, so both stun topics
		/// show one heading.
		/// </summary>
		public static readonly string TUTORIAL_STUN1_TITLE = "スタンゲージについて";
		public static readonly string TUTORIAL_STUN1_EXPLAIN1 = "全てのモンスターにはスタンゲージがあり" + "\n" + "矢印がない方向から攻撃するとたまるぞ！" + "\n" + "スタンゲージが満タンになると" + "\n" + "「スタン」状態になるんだ！";
		public static readonly string TUTORIAL_STUN1_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_STUN2_TITLE = "スタンゲージについて";
		/// <summary>
		/// Four lines.
		/// </summary>
		public static readonly string TUTORIAL_STUN2_EXPLAIN1 = "「スタン」状態になったモンスターは" + "\n" + "1ターンの間、何もできなくなるんだ" + "\n" + "「スタン」状態中にダメージスキルを当てると" + "\n" + "通常よりも多くのダメージを与えられるぞ！";
		public static readonly string TUTORIAL_STUN2_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_BOSS_AOE1_TITLE = "ボス攻撃範囲について";
		/// <summary>
		/// The boss sizes 2×2 and 1×1 use the multiplication sign ×, not the letter x.
		/// </summary>
		public static readonly string TUTORIAL_BOSS_AOE1_EXPLAIN1 = "2×2のボスは、1×1の敵と違って" + "\n" + "矢印がターンごとに変わることがあるぞ" + "\n" + "ボスを長押しすると、移動範囲と" + "\n" + "一度見た構え名が併せて表示されるんだ";
		public static readonly string TUTORIAL_BOSS_AOE1_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_BOSS_AOE2_TITLE = "ボス攻撃範囲について";
		/// <summary>
		/// The "\n\n" before the final sentence gives five lines with a blank line above the last.
		/// </summary>
		public static readonly string TUTORIAL_BOSS_AOE2_EXPLAIN1 = "ボスは構えに合わせてスキルを使ってくるんだ！" + "\n" + "最初はスキルの範囲が分からないけれど" + "\n" + "一度使った構えにはスキル範囲が表示されるぞ" + "\n\n" + "ボスと戦う時は、敵の構えを確認しつつ戦おう！";
		public static readonly string TUTORIAL_BOSS_AOE2_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_ADDITIONAL_ATTACK_TITLE = "追撃を持つモンスターゲット！";
		/// <summary>
		/// Two paragraphs split by "\n\n". Both name terms in 「」 brackets.
		/// </summary>
		public static readonly string TUTORIAL_ADDITIONAL_ATTACK_EXPLAIN1 = "リーダースキルに「追撃」があると" + "\n" + "ホークなどダメージが与えにくい敵に有効だぞ" + "\n\n" + "ユートピアダンジョンに行く時には" + "\n" + "「追撃」持ちのモンスターをリーダーにしよう！";
		public static readonly string TUTORIAL_ADDITIONAL_ATTACK_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_TECH_DUNGEON_TITLE = "テクニカルダンジョン開放";
		/// <summary>
		/// The 5×5 size uses ×. "\n\n" separates the last line from the list above it.
		/// </summary>
		public static readonly string TUTORIAL_TECH_DUNGEON_EXPLAIN1 = "テクニカルダンジョンをプレイしよう！" + "\n" + "拡張された5×5のステージや新しいギミック、" + "\n" + "編成やターン数の制限が加わっているぞ！" + "\n\n" + "テクニックを駆使して挑戦してみよう！";
		public static readonly string TUTORIAL_TECH_DUNGEON_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_ATTR_TITLE = "属性を知ろう！";
		/// <summary>
		/// Three lines joined by "\n".
		/// </summary>
		public static readonly string TUTORIAL_ATTR_EXPLAIN1 = "有利な属性で攻撃するとダメージが増えるぞ" + "\n" + "敵の属性と自分のモンスターの属性を見て" + "\n" + "有利にバトルを進めよう！";
		public static readonly string TUTORIAL_ATTR_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_SUB_ATTR1_TITLE = "副属性を知ろう！";
		/// <summary>
		/// After the blank line, the text lists three lines. The last of these names two attribute
		/// groups as plain text.
		/// </summary>
		public static readonly string TUTORIAL_SUB_ATTR1_EXPLAIN1 = "属性を強化したり補助するのが「副属性」だ！" + "\n\n" + "「副属性」で属性ダメージがアップしたり" + "\n" + "苦手属性を「副属性」で軽減できたりするぞ" + "\n" + "火水木から1つ光闇から1つ付けられるぞ";
		public static readonly string TUTORIAL_SUB_ATTR1_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_SUB_ATTR2_TITLE = "副属性の種類";
		/// <summary>
		/// Four lines. The final line gives a maximum of 3 as plain text.
		/// </summary>
		public static readonly string TUTORIAL_SUB_ATTR2_EXPLAIN1 = "育成で使用したモンスターに対応した属性が" + "\n" + "「属性経験値」としてたまり" + "\n" + "一定になると「副属性」のレベルが上がるんだ" + "\n" + "「副属性」は最大で3段階まであるぞ";
		public static readonly string TUTORIAL_SUB_ATTR2_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_SUB_ATTR3_TITLE = "副属性の付け方";
		/// <summary>
		/// Repeats the one-from-each-group rule from TUTORIAL_SUB_ATTR1_EXPLAIN1, so an edit to
		/// that rule belongs in both fields.
		/// </summary>
		public static readonly string TUTORIAL_SUB_ATTR3_EXPLAIN1 = "モンスター詳細画面から副属性ボタンを" + "\n" + "選択するとセット画面が表示されるんだ" + "\n\n" + "火水木から1つ、光闇から1つの副属性を" + "\n" + "セットでき、自由に付け変えることができるぞ！";
		public static readonly string TUTORIAL_SUB_ATTR3_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_DECK_EDIT_TITLE = "モンスター編成をしよう！";
		/// <summary>
		/// The figure 4 is plain text. "\n\n" sets the final advice apart.
		/// </summary>
		public static readonly string TUTORIAL_DECK_EDIT_EXPLAIN1 = "「モンスターの編成」は総コストに収まる範囲で" + "\n" + "4体まで編成に組み込むことができるぞ" + "\n\n" + "総コストに収まるようにモンスターを編成しよう！";
		public static readonly string TUTORIAL_DECK_EDIT_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_DECK_EDIT2_TITLE = "モンスター編成をしよう！";
		/// <summary>
		/// Two paragraphs split by "\n\n".
		/// </summary>
		public static readonly string TUTORIAL_DECK_EDIT2_EXPLAIN1 = "「配置変更」ではダンジョンに入った時の" + "\n" + "初期配置も変更できるんだ" + "\n\n" + "モンスターの矢印に注意して、動きやすい" + "\n" + "位置に配置しよう！";
		public static readonly string TUTORIAL_DECK_EDIT2_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_LEADER_SKILL_TITLE = "リーダースキルを発動させよう！";
		/// <summary>
		/// Both EXPLAIN fields are filled for this topic. EXPLAIN2 continues the sentence that ends
		/// here.
		/// </summary>
		public static readonly string TUTORIAL_LEADER_SKILL_EXPLAIN1 = "リーダースキルを持ったモンスターを" + "\n" + "リーダーにすると、パーティ全体の" + "\n" + "モンスターを強化するぞ！";
		public static readonly string TUTORIAL_LEADER_SKILL_EXPLAIN2 = "攻撃力やHPが上がったりして強くなる" + "\n" + "のでぜひ利用しよう";

		public static readonly string TUTORIAL_LEADER_SKILL2_TITLE = "リーダースキルを発動させよう！";
		/// <summary>
		/// Three lines. TUTORIAL_LEADER_SKILL2_TITLE repeats the first leader-skill title exactly.
		/// </summary>
		public static readonly string TUTORIAL_LEADER_SKILL2_EXPLAIN1 = "リーダースキルの効果を受けるには、" + "\n" + "指定通りにモンスターのタイプや属性が" + "\n" + "合っている必要があるんだ";
		public static readonly string TUTORIAL_LEADER_SKILL2_EXPLAIN2 = "リーダースキルがかかっているとバトル中の" + "\n" + "モンスターアイコンに+マークがつくぞ！";

		public static readonly string TUTORIAL_PT_ASSIST_TITLE = "パーティ編成サポートを使おう！";
		/// <summary>
		/// Two lines. This topic and TUTORIAL_PT_ASSIST2 share the same title.
		/// </summary>
		public static readonly string TUTORIAL_PT_ASSIST_EXPLAIN1 = "パーティの編成はリーダースキルが" + "\n" + "メンバーにかかっているかが大事なんだ";
		public static readonly string TUTORIAL_PT_ASSIST_EXPLAIN2 = "編成サポートをONにして味方に出ている" + "\n" + "矢印に注意しよう!";

		public static readonly string TUTORIAL_PT_ASSIST2_TITLE = "パーティ編成サポートを使おう！";
		/// <summary>
		/// The closing exclamation mark here and in the neighbouring assist fields is the ASCII
		/// "!", not the full-width "！" used elsewhere in this class.
		/// </summary>
		public static readonly string TUTORIAL_PT_ASSIST2_EXPLAIN1 = "矢印がすべて点灯していたら" + "\n" + "リーダースキルの効果が完全に発動だ!";
		/// <summary>
		/// Three lines. The last names a simplified mode in parentheses.
		/// </summary>
		public static readonly string TUTORIAL_PT_ASSIST2_EXPLAIN2 = "矢印が点灯しない場合はリーダースキルが" + "\n" + "発動しないので組み合わせを調整しよう!" + "\n" + "サポート(簡易)もあるので切り替えてみよう";

		public static readonly string TUTORIAL_COMPOSITION_TITLE = "育成で強化！";
		/// <summary>
		/// Four lines.
		/// </summary>
		public static readonly string TUTORIAL_COMPOSITION_EXPLAIN1 = "余っているモンスターを使い育成をすると" + "\n" + "経験値が貰えるぞ！" + "\n" + "経験値が一定以上になるとレベルが上がり" + "\n" + "HPや攻撃力が上昇して強くなるんだ！";
		public static readonly string TUTORIAL_COMPOSITION_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_EVOLUTION_TITLE = "進化をして強化！";
		/// <summary>
		/// Five lines joined by "\n", more than most other single fields here. Two 「」 names point
		/// to the tab and menu entry.
		/// </summary>
		public static readonly string TUTORIAL_EVOLUTION_EXPLAIN1 = "モンスターのレベルがMAXになると" + "\n" + "進化できるようになるモンスターがいるぞ！" + "\n" + "進化するとステータスが大きく強化されるんだ" + "\n" + "進化は「モンスター」タブの" + "\n" + "「モンスター進化」で確認できるぞ";
		public static readonly string TUTORIAL_EVOLUTION_EXPLAIN2 = string.Empty;

		/// <summary>
		/// Breaks the usual pattern. One title serves three numbered fields,
		/// TUTORIAL_AWAKEN1/2/3_EXPLAIN1, where the number sits in the middle of the name, and
		/// there is no EXPLAIN2.
		/// </summary>
		public static readonly string TUTORIAL_AWAKEN_TITLE = "覚醒解放と覚醒変身";
		public static readonly string TUTORIAL_AWAKEN1_EXPLAIN1 = "覚醒解放したモンスターはステータスや" + "\n" + "リーダースキルがパワーアップするぞ" + "\n\n" + "バトル中に覚醒変身することでさらに" + "\n" + "パワーアップして見た目も変わるんだ！";
		/// <summary>
		/// Two paragraphs split by "\n\n". The parenthesised term expands TP within the text
		/// itself.
		/// </summary>
		public static readonly string TUTORIAL_AWAKEN2_EXPLAIN1 = "覚醒変身するためには敵を攻撃した時に出る" + "\n" + "TP(トランスポイント)が必要なんだ" + "\n\n" + "モンスターに必要なTPが溜まったらアイコンを" + "\n" + "タップして「覚醒」を選ぼう！";
		/// <summary>
		/// Five lines, the last set off by "\n\n".
		/// </summary>
		public static readonly string TUTORIAL_AWAKEN3_EXPLAIN1 = "覚醒変身すると、攻撃力を強化する覚醒矢印と" + "\n" + "バトルを有利にする特性が追加され、攻撃力と" + "\n" + "スキルもパワーアップするぞ" + "\n\n" + "積極的に覚醒変身を狙っていこう！";

		public static readonly string TUTORIAL_COOP1_1_TITLE = "協力マップ";
		/// <summary>
		/// This topic has only an EXPLAIN1 field. The figure 20 also appears in several later co-op
		/// fields and would have to be edited in each of them.
		/// </summary>
		public static readonly string TUTORIAL_COOP1_1_EXPLAIN1 = "「協力マップ」では仲間と一緒に" + "\n" + "プレイすることができるぞ！" + "\n" + "広いマップを20人で冒険し、" + "\n" + "ボスを倒して報酬をゲットしよう！";

		public static readonly string TUTORIAL_COOP1_2_TITLE = "マッチング";
		public static readonly string TUTORIAL_COOP1_2_EXPLAIN1 = "一緒に協力マップを遊ぶメンバーを" + "\n" + "揃えることを「マッチング」というんだ";
		/// <summary>
		/// Two 「」 names separate the two matching modes that the later co-op topics explain.
		/// </summary>
		public static readonly string TUTORIAL_COOP1_2_EXPLAIN2 = "手軽に遊びたいなら「オートマッチング」" + "\n" + "仲の良い友達同士で遊びたいなら" + "\n" + "「ルームコードマッチング」を選ぼう！";

		public static readonly string TUTORIAL_COOP2_1_TITLE = "オートマッチング";
		/// <summary>
		/// The figure 20 here matches the other co-op fields.
		/// </summary>
		public static readonly string TUTORIAL_COOP2_1_EXPLAIN1 = "オートマッチングは「ロビー」に集まった" + "\n" + "20人のメンバーによるマッチングだ";
		public static readonly string TUTORIAL_COOP2_1_EXPLAIN2 = "いろんなプレイヤーと一緒に、" + "\n" + "手軽に協力マップをプレイできるぞ！";

		public static readonly string TUTORIAL_COOP2_2_TITLE = "マッチング完了まで";
		/// <summary>
		/// Two lines. EXPLAIN2 continues with what to do while waiting.
		/// </summary>
		public static readonly string TUTORIAL_COOP2_2_EXPLAIN1 = "ロビーを選択してから20人のプレイヤーが" + "\n" + "集まったらマッチングが完了するんだ";
		public static readonly string TUTORIAL_COOP2_2_EXPLAIN2 = "メンバーが揃うまではモンスターを育成したり" + "\n" + "ほかのダンジョンをプレイして待とう！" + "\n" + "マッチング状態はロビー画面で確認できるぞ";

		public static readonly string TUTORIAL_COOP3_1_TITLE = "ルームコードマッチング";
		public static readonly string TUTORIAL_COOP3_1_EXPLAIN1 = "ルームコードマッチングは、同じルームコードを" + "\n" + "知っている人だけで遊ぶマッチングだ";
		/// <summary>
		/// The int literal 10 joins the strings through string concatenation. It is converted to
		/// "10", so the middle line reads "10桁の数字を入力すれば、".
		/// </summary>
		public static readonly string TUTORIAL_COOP3_1_EXPLAIN2 = "ルームマスターから教えてもらった" + "\n" + 10 + "桁の数字を入力すれば、" + "\n" + "友達同士で協力マップを楽しめるぞ！";

		public static readonly string TUTORIAL_COOP3_2_TITLE = "友達のルームに入る";
		public static readonly string TUTORIAL_COOP3_2_EXPLAIN1 = "ルームコードを友達から教えてもらったら、" + "\n" + "「ルームコード入力」に入力しよう";
		public static readonly string TUTORIAL_COOP3_2_EXPLAIN2 = "友達のルームが表示されたら、入力成功！" + "\n" + "参加して仲良く協力プレイを楽しもう！";

		public static readonly string TUTORIAL_COOP3_3_TITLE = "ルームを作る";
		/// <summary>
		/// As in TUTORIAL_COOP3_1_EXPLAIN2, the int 10 becomes "10" when concatenated, giving
		/// "自分だけのルームと10桁の数字" on the second line.
		/// </summary>
		public static readonly string TUTORIAL_COOP3_3_EXPLAIN1 = "「ルーム作成」を選択すると、" + "\n" + "自分だけのルームと" + 10 + "桁の数字" + "\n" + "「ルームコード」が自動で発行されるぞ";
		public static readonly string TUTORIAL_COOP3_3_EXPLAIN2 = "自分のルームコードを友達に教えて、" + "\n" + "一緒に協力マップをプレイしよう！";

		public static readonly string TUTORIAL_COOP4_1_TITLE = "協力マップの攻略";
		/// <summary>
		/// The figure 20 matches the earlier co-op fields. EXPLAIN2 adds the 7-day limit.
		/// </summary>
		public static readonly string TUTORIAL_COOP4_1_EXPLAIN1 = "協力マップでは最大で20人のプレイヤーが" + "\n" + "1つのマップを同時に攻略していくんだ";
		public static readonly string TUTORIAL_COOP4_1_EXPLAIN2 = "マップを攻略していくと報酬をゲットできるぞ！" + "\n" + "ルームが作成されてから7日以内に、" + "\n" + "最奥にいるボスを倒せばマップクリアだ！";

		public static readonly string TUTORIAL_COOP4_2_TITLE = "マップのマスと道";
		/// <summary>
		/// Six lines, and this topic has no EXPLAIN2 field.
		/// </summary>
		public static readonly string TUTORIAL_COOP4_2_EXPLAIN1 = "空いているマスやボスがいるマスでは" + "\n" + "バトルを行うことになるぞ！" + "\n" + "バトルに勝利すると次のマスへと" + "\n" + "マップ上の道が伸びていくんだ！" + "\n" + "マスによっては道が分岐することもあるぞ" + "\n" + "どんどんバトルに勝利してマップを進もう！";

		public static readonly string TUTORIAL_COOP5_1_TITLE = "地形効果";
		/// <summary>
		/// Three lines, with no EXPLAIN2 field.
		/// </summary>
		public static readonly string TUTORIAL_COOP5_1_EXPLAIN1 = "マスの地形によっては" + "\n" + "特定の属性ダメージがアップするぞ！" + "\n" + "潜入前に地形効果をチェックしておこう！";

		public static readonly string TUTORIAL_COOP6_1_TITLE = "砦ボス";
		public static readonly string TUTORIAL_COOP6_1_EXPLAIN1 = "マスにいるモンスターは「砦ボス」だ" + "\n" + "HPがとても高く、1人で倒すのは難しいぞ";
		/// <summary>
		/// Three lines.
		/// </summary>
		public static readonly string TUTORIAL_COOP6_1_EXPLAIN2 = "砦ボスに負けても与えたダメージは残るので、" + "\n" + "他のメンバーと協力して戦おう！" + "\n" + "大勢でバトルすれば1人より早く倒せるぞ！";

		public static readonly string TUTORIAL_COOP7_1_TITLE = "宝箱マス";
		public static readonly string TUTORIAL_COOP7_1_EXPLAIN1 = "マップには宝箱が置いてあるマスもあるんだ";
		public static readonly string TUTORIAL_COOP7_1_EXPLAIN2 = "ルームメンバーの誰かが道をつなげれば" + "\n" + "他のメンバーもゲットできるようになるぞ！";

		public static readonly string TUTORIAL_COOP8_1_TITLE = "ロックマス";
		public static readonly string TUTORIAL_COOP8_1_EXPLAIN1 = "ロックがかかっているマスから先は通行止めだ";
		public static readonly string TUTORIAL_COOP8_1_EXPLAIN2 = "進むためには開錠条件を満たす必要があるぞ！" + "\n" + "協力してロックを開錠し、先に進もう！";

		public static readonly string TUTORIAL_COOP9_1_TITLE = "エール";
		public static readonly string TUTORIAL_COOP9_1_EXPLAIN1 = "一緒に戦っている仲間に「エール」を送ろう！" + "\n" + "バトル中の行動で「エールゲージ」が上昇するぞ";
		/// <summary>
		/// Four lines.
		/// </summary>
		public static readonly string TUTORIAL_COOP9_1_EXPLAIN2 = "ゲージがたまってエールを送ると" + "\n" + "画面上にいるメンバーの" + "\n" + "攻撃力アップやHP回復ができるんだ！" + "\n" + "エールを送りあって強敵に立ち向かおう！";

		public static readonly string TUTORIAL_COOP10_1_TITLE = "CP";
		public static readonly string TUTORIAL_COOP10_1_EXPLAIN1 = "協力マップのモンスターは宝箱や" + "\n" + "モンスターをドロップすることはないぞ";
		/// <summary>
		/// Three lines.
		/// </summary>
		public static readonly string TUTORIAL_COOP10_1_EXPLAIN2 = "代わりにCPというポイントが手に入り" + "\n" + "集めたCPの数に応じて報酬がもらえるぞ！" + "\n" + "たくさんバトルしてCPを手に入れよう！";

		public static readonly string TUTORIAL_COOP11_1_TITLE = "通信頻度";
		public static readonly string TUTORIAL_COOP11_1_EXPLAIN1 = "協力プレイ中は、通信頻度の設定によって" + "\n" + "マップ上の動作や表示が変わるんだ";
		/// <summary>
		/// The figure 5 is plain text. The two quoted setting names match those in
		/// TUTORIAL_COOP11_2_EXPLAIN2.
		/// </summary>
		public static readonly string TUTORIAL_COOP11_1_EXPLAIN2 = "通信頻度を「多い」にすると5秒に1回、" + "\n" + "「少ない」にするとマスに潜入したときなどに" + "\n" + "他のメンバーの動きが反映されるぞ";

		public static readonly string TUTORIAL_COOP11_2_TITLE = "通信頻度の切り替え";
		public static readonly string TUTORIAL_COOP11_2_EXPLAIN1 = "通信頻度の切り替えは画面上部の" + "\n" + "メニューボタンから「オプション」を選ぼう";
		public static readonly string TUTORIAL_COOP11_2_EXPLAIN2 = "「多い」「少ない」を切り替えられるぞ！" + "\n" + "通信環境に合わせた設定をして" + "\n" + "協力マップを楽しく快適にプレイしよう！";

		public static readonly string TUTORIAL_COOP12_1_TITLE = "天候の変化";
		/// <summary>
		/// Three lines.
		/// </summary>
		public static readonly string TUTORIAL_COOP12_1_EXPLAIN1 = "協力マップは時間とともに天候が変わるぞ！" + "\n" + "マップ画面では今の天候と、" + "\n" + "次の時間帯の天候予報が確認できるんだ";
		public static readonly string TUTORIAL_COOP12_1_EXPLAIN2 = "特定の属性が強くなったり、" + "\n" + "逆に弱くなってしまう天候もあるぞ！";

		public static readonly string TUTORIAL_COOP13_1_TITLE = "エールのセット";
		public static readonly string TUTORIAL_COOP13_1_EXPLAIN1 = "バトル中に共闘メンバーへ「エール」を送れるぞ";
		/// <summary>
		/// Three lines. The figure 1 is plain text.
		/// </summary>
		public static readonly string TUTORIAL_COOP13_1_EXPLAIN2 = "攻撃力アップやHP回復などができるけれど" + "\n" + "バトル中に使えるエールは1種類だけなんだ" + "\n" + "使いたいエールをマップ画面で選んでセット！";

		public static readonly string TUTORIAL_COOP14_1_TITLE = "メッセージ";
		/// <summary>
		/// Four lines, with no EXPLAIN2 field.
		/// </summary>
		public static readonly string TUTORIAL_COOP14_1_EXPLAIN1 = "マップ上のマスにはメッセージを残せるぞ！" + "\n" + "他のメンバーと同じメッセージを書き込むと、" + "\n" + "マップ上の表示が強調されていくぞ！" + "\n" + "攻略に役立つメッセージを残そう！";

		public static readonly string TUTORIAL_JEWEL_TITLE = "宝玉BOX";
		/// <summary>
		/// Two lines naming the 「宝玉化」 action that the later jewel topics build on.
		/// </summary>
		public static readonly string TUTORIAL_JEWEL_EXPLAIN1 = "素材モンスターがモンスターBOXを圧迫してきたら" + "\n" + "素材モンスターを「宝玉化」しよう！";
		public static readonly string TUTORIAL_JEWEL_EXPLAIN2 = "「宝玉」はモンスターBOXではなく" + "\n" + "宝玉BOXに収納されるぞ";

		public static readonly string TUTORIAL_JEWEL2_TITLE = "宝玉の種類";
		/// <summary>
		/// Five lines listing the jewel kinds in 「」 brackets.
		/// </summary>
		public static readonly string TUTORIAL_JEWEL2_EXPLAIN1 = "宝玉には" + "\n" + "「各属性の経験値」「各属性の副属性値」" + "\n" + "「スキル育成用」「進化用」「覚醒解放用」" + "\n" + "「ソウルスロット解放用」「ソウル」" + "\n" + "の種類があるぞ！";
		public static readonly string TUTORIAL_JEWEL2_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_JEWEL3_TITLE = "宝玉で育成";
		/// <summary>
		/// Three lines.
		/// </summary>
		public static readonly string TUTORIAL_JEWEL3_EXPLAIN1 = "宝玉化したモンスターやソウルは" + "\n" + "モンスター育成時に「宝玉BOX」から" + "\n" + "素材として使用できるぞ！";
		public static readonly string TUTORIAL_JEWEL3_EXPLAIN2 = string.Empty;

		public static readonly string TUTORIAL_JEWEL4_TITLE = "宝玉で進化・覚醒解放";
		public static readonly string TUTORIAL_JEWEL4_EXPLAIN1 = "モンスターの進化や覚醒解放にも" + "\n" + "宝玉を使用することができるぞ！";
		/// <summary>
		/// Starts with the caret sequence and wraps the note in ※ marks across two lines.
		/// </summary>
		public static readonly string TUTORIAL_JEWEL4_EXPLAIN2 = "^02※モンスターと宝玉の両方を所持している場合は" + "\n" + "宝玉を優先して消費します※";

		public static readonly string TUTORIAL_JEWEL5_TITLE = "宝玉の注意事項";
		/// <summary>
		/// Five lines. Each caution begins with ※, and the second caution runs onto a third line.
		/// </summary>
		public static readonly string TUTORIAL_JEWEL5_EXPLAIN1 = "※宝玉化したモンスターは編成・探索ができません" + "\n" + "※宝玉化したモンスターを元のモンスターに" + "\n" + "戻すことはできません" + "\n" + "※宝玉化したモンスターはスキルを持ちません" + "\n" + "※宝玉化したモンスターは売却できません";
		public static readonly string TUTORIAL_JEWEL5_EXPLAIN2 = string.Empty;
	}
	#endregion
}
