/*
 * Data shapes and constants for a card flip game played on a 16-position board. It covers payloads
 * for opening panes, the starting game state, and the results of flipping a card, buying turns and
 * claiming symbols, plus color and per-hero layout tables. The nested classes only carry fields.
 * The one rule enforced here is IsPosValid, which treats positions as 1-based, so the sentinels -1
 * (INVALID_POS) and -2 (NON_INIT_POS) both fail it. Those sentinels are the defaults of
 * CardGameInit.firstFlipPos and CardFlipRet.firstPos.
 */
using System.Collections.Generic;
using fortress.Controllers.CardFlipGame;
using UnityEngine;
using fortress;

namespace fortress.DataClasses.CardFlipGame
{
	public class CardFlipGameDataClass
	{
		public class PaneInitData
		{
			public PaneInitData()
				: base()
			{
			}

			public object data;
			public CardFlipGameController controller;
		}

		public class SymDetailPaneData
		{
			public SymDetailPaneData()
				: base()
			{
			}

			public int symbol;
			public int symOrder;
			public int ownNum;
		}

		public class CardGameInit
		{
			public CardGameInit()
				: base()
			{
			}

			public List<int> lastGameUnMatch = new List<int>();
			public List<int> matchedCards = new List<int>();
			/// <summary>
			/// Starts at -1, the INVALID_POS value, which IsPosValid rejects.
			/// </summary>
			public int firstFlipPos = -1;
			public List<int> totalMatchNum = new List<int>();
			public List<int> allSymbols = new List<int>();
			/// <summary>
			/// Defaults to 1, a key that neither HERO_POS nor HERO_TEX_SIZE holds, so indexing
			/// those tables with the default would throw KeyNotFoundException.
			/// </summary>
			public int heroType = 1;
			public string gameTitleKey = string.Empty;
			public string gameDescKey = string.Empty;
			public int leftTurnNum;
			public int leftFreeTurn;
			public long turnResumeTime;
			public int boughtTurnTime;
			public bool isInGame;
			public int firstFlipSym;
			public int gameId;
			public int sageTowerSwitch;
			public int maxFreeTurn;
			public int turnRefillInterval;
			public int buyTurnTimeLimit;
			public int turnNumBuyOnce;
			public int buyTurnPrice;
		}

		public class CardFlipRet
		{
			public CardFlipRet()
				: base()
			{
			}

			public bool suc;
			public int symbol;
			public bool isMatched;
			public long turnResumeTime;
			public int firstSym;
			/// <summary>
			/// Starts at -2, the NON_INIT_POS value, distinct from the -1 used for an invalid
			/// position.
			/// </summary>
			public int firstPos = -2;
			public bool needSyncData;
		}

		public class BuyTurnNumRet
		{
			public BuyTurnNumRet()
				: base()
			{
			}

			public int curPayTurn;
			public int curFreeTurn;
			public int curMithril;
		}

		public class ClaimSymbolsRet
		{
			public ClaimSymbolsRet()
				: base()
			{
			}

			public List<int> matchSymbolNums = new List<int>();
			public List<int> totalMatchNums = new List<int>();
			public List<int> unflipCards = new List<int>();
		}

		public enum SageTowerSwitch
		{
			none,
			sageTower,
			lakeTownTower
		}

		public CardFlipGameDataClass()
			: base()
		{
		}

		public static bool IsPosValid(int pos)
		{
			// Accepts 1 through 16: for example 1 and 16 pass, while 0, -1, -2 and 17 fail.
			return pos > 0 && pos <= 16;
		}

		public const int NON_INIT_POS = -2;
		public const int INVALID_POS = -1;
		public const int BOARD_NUM = 16;
		public const string ICON_OTA_NAME = "Atlas_MemGame_Icons";
		public const string ICON_ATLAS_NAME = "icons_mem_game";
		/// <summary>
		/// Each of the three color tables holds six entries, so valid indexes are 0 to 5.
		/// </summary>
		public static Color[] MATCH_NUM_COLOR = new[]
		{
			Color.red,
			Color.green,
			Color.cyan,
			Color.yellow,
			Color.white,
			Color.magenta
		};

		public static Color[] CARD_BG_COLOR = new[]
		{
			new Color(1f, 0.6431373f, 0.61960787f),
			new Color(0.78039217f, 1f, 0.8156863f),
			new Color(0.5882353f, 0.74509805f, 0.9647059f),
			Color.yellow,
			Color.white,
			Color.magenta
		};

		public static Color[] MATCH_FLY_COLOR = new[]
		{
			new Color(1f, 0.5372549f, 0.5372549f),
			new Color(1f, 0.9490196f, 0.5372549f),
			new Color(0.5372549f, 0.5764706f, 1f),
			Color.yellow,
			Color.white,
			Color.magenta
		};

		public static readonly Dictionary<int, Vector3> HERO_POS = new Dictionary<int, UnityEngine.Vector3> { { 2, new UnityEngine.Vector3(-40f, 28f, 0f) }, { 3, new UnityEngine.Vector3(-24f, 0f, 0f) }, { 4, new UnityEngine.Vector3(0f, -10f, 0f) }, { 5, new UnityEngine.Vector3(-72f, 26f, 0f) } };
		/// <summary>
		/// The key 5 entry is built as a Vector3 and converted implicitly to Vector2, which drops
		/// its zero z.
		/// </summary>
		public static readonly Dictionary<int, Vector2> HERO_TEX_SIZE = new Dictionary<int, UnityEngine.Vector2> { { 2, new UnityEngine.Vector2(316f, 640f) }, { 3, new UnityEngine.Vector2(360f, 676f) }, { 4, new UnityEngine.Vector2(314f, 738f) }, { 5, new UnityEngine.Vector3(440f, 650f) } };
	}
}
