/*
 * Builds the views of a card-flip memory game: a symbol detail popup, the flippable card, a
 * symbol-with-count item, a claim result pane and a tutorial pane. ItemFlipCard is the shared
 * piece: the match info item, the result pane and the tutorial pane instantiate it face up with
 * position -1. Their colors come from the symbol's 1-based order given by CardFlipGameController.
 * The panes receive their data in OnInitWithData, build their content, point the OK button at
 * closing the parent NGUIPopMenuPane and only then call the base method. Cards report clicks and
 * presses by position through callbacks set by their owner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fortress;
using fortress.DataClasses.CardFlipGame;
using fortress.Controllers.CardFlipGame;
using fortress.Views.Common;

namespace fortress.Views.CardFlipGame {
    /// <summary>
    /// 符号描述界面
    /// </summary>
    public class CardGameSymbolPopPane : NGUIPaneBase {
        [SerializeField]
        private NGUIPopMenuPane parentMenu;
        [SerializeField]
        private UISprite symbolSp;
        [SerializeField]
        private UILabel titleLab;
        [SerializeField]
        private UILabel symbolDescLab;
        [SerializeField]
        private UILabel ownLab;
        [SerializeField]
        private UIButton okBtn;

        private ItemFlipCard mCardCom;

        /// <summary>
        /// The param is expected to be SymDetailPaneData; labels are filled before the base pane
        /// initialisation runs.
        /// </summary>
        protected override void OnInitWithData(System.Object param) {
            this.InitData(param as CardFlipGameDataClass.SymDetailPaneData);
            base.OnInitWithData(param);
        }

        private void InitData(CardFlipGameDataClass.SymDetailPaneData data) {
            SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(this.symbolSp, TextureType.MEMGAME_ICON, data.symbol);
            // Localized keys are built from the symbol id, so symbol 12 reads itemName.i12 and
            // itemDesc.i12.
            this.titleLab.text = NGUIMediator.GetLocalizedString("itemName.i" + data.symbol);
            this.symbolDescLab.text = NGUIMediator.GetLocalizedString("itemDesc.i" + data.symbol);
            // The owned count is shortened by Global.NumSimlify and inserted into the localized
            // owned template.
            this.ownLab.text = Data.getArString("MemoryGame.TextItemDescOwned", new KArray(Global.NumSimlify(data.ownNum)));
            this.okBtn.onClick = new List<EventDelegate>() { new EventDelegate(() => {
                    this.parentMenu.CloseMenu();
                })
            };
        }
    }

    /// <summary>   
    /// 翻牌游戏中，翻转卡面的类
    /// </summary>
    public class ItemFlipCard : MonoBehaviour {
        /// <summary>
        /// Enabled only while covered, which limits NGUI click and press messages to face-down
        /// cards.
        /// </summary>
        [SerializeField]
        private BoxCollider collider;
        [SerializeField]
        private UITexture bgTex;
        [SerializeField]
        private UITexture stoneTex;
        [SerializeField]
        private UISprite symbolSp;
        [SerializeField]
        private UITexture matchedTex;
        [SerializeField]
        private UITexture noMatchedTex;
        [SerializeField]
        private MeshFilter symMesh;
        [SerializeField]
        private MeshRenderer symRender;
        [SerializeField]
        private Animator iconSpAnimator;
        [SerializeField]
        private TweenScale stoneHoldTw;
        [SerializeField]
        private GameObject aniMeshGo;
        [SerializeField]
        private Animator stoneAnimator;

        /// <summary>   
        /// 牌被点击的处理事件
        /// </summary>
        /// <param name="arg1">牌在界面上的位置</param>
        public Action<int, bool> onPressAction;
        /// <summary>
        /// Called with Pos when a covered card is clicked; the owner decides whether to flip it.
        /// </summary>
        public Action<int> onFlipAction;

        /// <summary>
        /// Grid position reported in callbacks; display-only cards in the panes use -1.
        /// </summary>
        public int Pos { get; private set; }

        /// <summary>
        /// 1-based symbol order, used as CARD_BG_COLOR[ShowOrder - 1]; set it before Symbol, whose
        /// setter reads it.
        /// </summary>
        public int ShowOrder { get; private set; }

        private int mSymbol;
        public int Symbol {
            get => this.mSymbol;
            private set {
                this.mSymbol = value;
                SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(this.symbolSp, TextureType.MEMGAME_ICON, this.mSymbol);
                // 为牌设置底色,当找不到图标时，用牌的颜色作为图标颜色
                if (this.symbolSp.spriteName == "icon_default") {
                    // Orders above Length fall back to white. An order of 0 would index -1 and throw.
                    this.symbolSp.color = this.ShowOrder <= CardFlipGameDataClass.CARD_BG_COLOR.Length ? CardFlipGameDataClass.CARD_BG_COLOR[this.ShowOrder - 1] : Color.white;
                } else {
                    this.symbolSp.color = UnityEngine.Color.white;
                }

                // The mesh renderer is shown only when the controller reports a mesh was set for
                // this symbol.
                this.symRender.enabled = CardFlipGameController.SetSymbolMesh(this.symMesh, this.symRender, this.mSymbol);
            }
        }

        private bool mIsCovered;
        public bool IsCovered {
            get => this.mIsCovered;
            private set {
                this.mIsCovered = value;
                // Collider and stone cover follow the covered state, so uncovering a card also
                // stops it receiving clicks.
                this.collider.enabled = this.mIsCovered;
                this.stoneTex.enabled = this.mIsCovered;
            }
        }

        public bool IsMatched { get; set; }

        /// <summary>
        /// Write-only: plays the stone hold scale tween forward on press and backward on release.
        /// </summary>
        private bool IsPressed {
            set {
                if (value) {
                    this.stoneHoldTw.Play();
                } else {
                    this.stoneHoldTw.PlayReverse();
                }
            }
        }

        private void Awake() {
            // The shake animator stays off until a mismatch, and the animation mesh stays hidden
            // until a flip animation.
            this.iconSpAnimator.enabled = false;
            NGUITools.SetActive(this.aniMeshGo, false);
        }

        /// <summary>   
        /// 将卡牌设置为正面向上状态
        /// </summary>
        /// <param name="symbol">   符号</param>
        /// <param name="isMatched">该牌是否发成过配对事件</param>
        public void InitFaceUped(int pos, int symbol, int showOrder, bool isMatched) {
            // Pos and ShowOrder are set before Symbol because the Symbol setter uses ShowOrder for
            // its fallback color.
            this.IsCovered = false;
            this.Pos = pos;
            this.ShowOrder = showOrder;

            this.Symbol = symbol;
            this.symbolSp.enabled = true; // 直接开启显示
            this.matchedTex.enabled = isMatched;

            this.IsMatched = isMatched;
            // Orders above Length fall back to white.
            this.bgTex.color = showOrder <= CardFlipGameDataClass.CARD_BG_COLOR.Length ? CardFlipGameDataClass.CARD_BG_COLOR[showOrder - 1] : Color.white;
        }

        /// <summary>   
        /// 将卡牌设置为面朝下状态
        /// </summary>
        public void InitCovered(int pos) {
            // Symbol and ShowOrder keep their last values; only what is visible and the matched
            // flag are reset.
            this.IsCovered = true;
            this.IsMatched = false;
            this.Pos = pos;
            this.symbolSp.enabled = this.matchedTex.enabled = false;
            this.bgTex.color = Color.white;
        }

        public void PlayEvertAni(bool isUp) {
            // The animation coroutine is started through CoHelper.Instance rather than this
            // component.
            CoHelper.Instance.StartCo(this.DoPlayEvertAni(isUp));
        }

        /// <summary>
        /// Timeline: cover and symbol hide and the stone plays Evert or EvertDown; at 0.4 s the
        /// symbol (up) or stone (down) reappears; at 0.5 s the animation mesh hides. IsCovered
        /// itself is not changed here.
        /// </summary>
        private IEnumerator DoPlayEvertAni(bool isUp) {
            this.symbolSp.enabled = false;
            NGUITools.SetActive(this.aniMeshGo, true);
            this.stoneTex.enabled = false;
            if (isUp) {
                this.stoneAnimator.Play("Evert");
            } else {
                this.stoneAnimator.Play("EvertDown");
            }
            this.matchedTex.enabled = false;
            yield return new WaitForSeconds(0.4f);
            // A destroyed card compares equal to null in Unity, so the coroutine stops if the card
            // went away during the wait.
            if (this == null) {
                yield break;
            }
            if (!isUp) {
                this.stoneTex.enabled = true;
            } else {
                this.symbolSp.enabled = true;
            }
            yield return new WaitForSeconds(0.1f);
            NGUITools.SetActive(this.aniMeshGo, false);

        }

        /// <summary>
        /// Returned rather than started, so the caller runs it and can wait on it; it reveals the
        /// symbol without changing IsCovered, leaving the collider as it was.
        /// </summary>
        public IEnumerator ShowUnflipAni() {
            this.symbolSp.enabled = false;
            NGUITools.SetActive(this.aniMeshGo, true);
            this.stoneAnimator.Play("ShowSymbol");
            this.matchedTex.enabled = false;
            this.stoneTex.enabled = false;
            yield return new WaitForSeconds(0.4f);
            if (this == null) {
                yield break;
            }
            this.symbolSp.enabled = true;
            yield return new WaitForSeconds(0.1f);
            NGUITools.SetActive(this.aniMeshGo, false);
        }

        public void PlayNotMatchAni() {
            CoHelper.Instance.StartCo(this.DoPlayNotMatchAni());
        }

        /// <summary>
        /// Shows the no-match mark and shakes the icon for 0.5 s, then resets the icon position to
        /// zero because the shake moves it.
        /// </summary>
        private IEnumerator DoPlayNotMatchAni() {
            this.iconSpAnimator.enabled = true;
            this.noMatchedTex.enabled = true;
            this.iconSpAnimator.Play("IconShake");
            yield return new WaitForSeconds(0.5f);
            this.iconSpAnimator.enabled = false;
            this.noMatchedTex.enabled = false;
            this.symbolSp.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// NGUI sends OnClick and OnPress to objects with a collider; a click only reports a flip
        /// for a card that is still covered.
        /// </summary>
        private void OnClick() {
            if (this.IsCovered && this.onFlipAction != null) {
                this.onFlipAction(this.Pos);
            }
        }

        private void OnPress(bool isPressed) {
            // The hold tween plays only on covered cards, but onPressAction fires on every press
            // and release.
            if (this.IsCovered) {
                this.IsPressed = isPressed;
            }
            if (this.onPressAction != null) {
                this.onPressAction(this.Pos, isPressed);
            }
        }
    }

    /// <summary>
    /// Shows one symbol as a face-up card with its count; clicking it reports the symbol.
    /// </summary>
    public class ItemMatchInfo : MonoBehaviour {
        [SerializeField]
        private UILabel numLab;
        [SerializeField]
        private GameObject flipCardPrefab;

        public Action<int> onClick;
        private ItemFlipCard cardCom;

        public int Symbol { get; private set; }

        /// <summary>
        /// The card child is created here so that Init, called later, can fill it.
        /// </summary>
        private void Awake() {
            GameObject card = NGUITools.AddChild(this.gameObject, flipCardPrefab);
            if (card == null) {
                return;
            }

            this.cardCom = card.GetComponent<ItemFlipCard>();
        }

        public void Init(int symbol, int symbolOrder, int num, UnityEngine.Color numColor) {
            this.Symbol = symbol;
            // Position -1 and not matched, since this card only displays the symbol.
            this.cardCom.InitFaceUped(-1, symbol, symbolOrder, false);
            this.SetNum(num);
            this.numLab.color = numColor;
        }

        public void SetNum(int num) {
            // The count is shortened by Global.NumSimlify and prefixed with x.
            this.numLab.text = "x" + Global.NumSimlify(num);
        }

        private void OnClick() {
            if (this.onClick != null) {
                this.onClick(this.Symbol);
            }
        }
    }

    /// <summary>
    /// Shows every symbol as a card, with a row of this claim's match counts and a row of totals
    /// below it.
    /// </summary>
    public class SymbolClaimRetPane : NGUIPaneBase {
        [SerializeField]
        private NGUIPopMenuPane parentMenu;
        [SerializeField]
        private GameObject flipCardPrefab;
        [SerializeField]
        private UIGrid symGrid;
        [SerializeField]
        private GameObject symGridGo;
        [SerializeField]
        private GameObject symNumProtype;
        [SerializeField]
        private UIGrid numGrid;
        [SerializeField]
        private GameObject numGridGo;
        [SerializeField]
        private UIGrid totalNumGrid;
        [SerializeField]
        private GameObject totalNumGridGo;
        [SerializeField]
        private UIButton okButton;

        private CardFlipGameController mController;

        protected override void OnInitWithData(System.Object param) {
            this.InitData(param as CardFlipGameDataClass.PaneInitData);

            // Without a serialized parent menu, the nearest NGUIPopMenuPane above this object is
            // used.
            if (this.parentMenu == null) {
                this.parentMenu = this.GetComponentInParent<NGUIPopMenuPane>();
            }

            this.okButton.onClick = new List<EventDelegate>() { new EventDelegate(() => {
                if (this.parentMenu != null) {
                    this.parentMenu.CloseMenu();
                }
                })
            };

            base.OnInitWithData(param);
        }

        private void InitData(CardFlipGameDataClass.PaneInitData data) {
            // With no data nothing is built, but the OK button is still wired afterwards.
            if (data == null) {
                return;
            }
            if (data.controller != null) {
                this.mController = data.controller;
                this.InitSymbols(data.controller.allSymbolEnum);
                // The prototype is activated so its clones start active, then hidden again so it
                // does not show itself.
                NGUITools.SetActive(this.symNumProtype, true);
                // Count rows are built only when the result is a ClaimSymbolsRet.
                if (data.data is CardFlipGameDataClass.ClaimSymbolsRet) {
                    this.InitMatchNums(data.data as CardFlipGameDataClass.ClaimSymbolsRet);
                    this.InitTotalNums(data.data as CardFlipGameDataClass.ClaimSymbolsRet);
                }

                NGUITools.SetActive(this.symNumProtype, false);
            }
        }

        /// <summary>
        /// One face-up card per symbol, named symbol1, symbol2 and so on, colored by the
        /// controller's order for that symbol.
        /// </summary>
        private void InitSymbols(List<int>.Enumerator allSymEnum) {
            int i = 0;
            while (allSymEnum.MoveNext()) {
                GameObject card = NGUITools.AddChild(symGridGo, flipCardPrefab);
                card.name = "symbol" + (i + 1);
                ItemFlipCard cardCom = card.GetComponent<ItemFlipCard>();
                cardCom.InitFaceUped(-1, allSymEnum.Current, this.mController.GetSymbolOrder(allSymEnum.Current), false);
                ++i;
            }

            this.symGrid.Reposition();
        }

        private void InitMatchNums(CardFlipGameDataClass.ClaimSymbolsRet data) {
            // 实例化Label
            UILabel[] numLabs = new UILabel[this.mController.AllSymbolCnt];
            // One label per symbol, cloned from the prototype; labels for symbols missing from the
            // result keep the prototype's text.
            for (int i = 0; i < numLabs.Length; i++) {
                GameObject numGo = NGUITools.AddChild(numGridGo, symNumProtype);
                numGo.name = "num" + (i + 1);
                numLabs[i] = numGo.GetComponent<UILabel>();
            }
            this.numGrid.Reposition();
            // 统计本次匹配的组数
            for (int i = 0; i < data.matchSymbolNums.Count; i += 2) {
                // matchSymbolNums holds flat symbol, count pairs. Example: [7, 3, 9, 1] puts count
                // 3 in the label at GetSymbolOrder(7) - 1 and count 1 in the label at
                // GetSymbolOrder(9) - 1.
                int symbol = data.matchSymbolNums[i];
                int matchCount = data.matchSymbolNums[i + 1];
                numLabs[this.mController.GetSymbolOrder(symbol) - 1].text = "x" + Global.NumSimlify(matchCount);
            }
        }

        private void InitTotalNums(CardFlipGameDataClass.ClaimSymbolsRet data) {
            // 统计合计数
            UILabel[] numLabs = new UILabel[this.mController.AllSymbolCnt];
            // Same layout as the match row, filled from the symbol, total pairs in totalMatchNums.
            for (int i = 0; i < numLabs.Length; i++) {
                GameObject numGo = NGUITools.AddChild(totalNumGridGo, symNumProtype);
                numGo.name = "totalNum" + (i + 1);
                numLabs[i] = numGo.GetComponent<UILabel>();
            }
            this.totalNumGrid.Reposition();

            for (int i = 0; i < data.totalMatchNums.Count; i += 2) {
                int symbol = data.totalMatchNums[i];
                int totalCount = data.totalMatchNums[i + 1];
                numLabs[this.mController.GetSymbolOrder(symbol) - 1].text = "x" + Global.NumSimlify(totalCount);
            }
        }

        public override void Show() {
            base.Show();

            // 居中对齐图标
            this.symGrid.Reposition();
            
            // Both count rows are laid out again too, keeping them aligned with the symbol row.
            this.numGrid.Reposition();

            this.totalNumGrid.Reposition();
        }
    }

    /// <summary>
    /// Explains the game with example cards, a matching pair and a non-matching pair, plus the free
    /// turn and refill hints.
    /// </summary>
    public class TutorialPane : NGUIPaneBase {
        [SerializeField]
        private NGUIPopMenuPane parentMenu;
        [SerializeField]
        private GameObject cardPrefab;
        [SerializeField]
        private GameObject matchGo;
        [SerializeField]
        private GameObject noMatchGo;
        [SerializeField]
        private UILabel turnHintLab;
        [SerializeField]
        private UILabel turnRecoHintLab;
        [SerializeField]
        private UIButton okBtn;

        protected override void OnInitWithData(System.Object param) {
            this.InitData(param as CardFlipGameDataClass.PaneInitData);

            if (this.parentMenu == null) {
                this.parentMenu = this.GetComponentInParent<NGUIPopMenuPane>();
            }

            this.okBtn.onClick = new List<EventDelegate>() { new EventDelegate(() => {
                if (this.parentMenu != null) {
                    this.parentMenu.CloseMenu();
                }
                })
            };

            base.OnInitWithData(param);
        }

        private void InitData(CardFlipGameDataClass.PaneInitData data) {
            if (data.controller != null) {
                // Takes the first two symbols from the controller's enumeration, stopping once
                // both slots are filled.
                int[] symbols = new int[2];
                List<int>.Enumerator allSymEnum = data.controller.allSymbolEnum;
                int i = 0;
                while (allSymEnum.MoveNext()) {
                    symbols[i] = allSymEnum.Current;
                    if (++i >= symbols.Length) {
                        break;
                    }
                }

                // Matching example: two cards of the second symbol in the left and right slots.
                GameObject card = NGUITools.AddChild(this.matchGo, cardPrefab);
                card.transform.localPosition = new Vector3(-166, -86, 0);
                ItemFlipCard cardCom = card.GetComponent<ItemFlipCard>();
                cardCom.InitFaceUped(-1, symbols[1], data.controller.GetSymbolOrder(symbols[1]), false);
                card = NGUITools.AddChild(this.matchGo, cardPrefab);
                card.transform.localPosition = new Vector3(18, -86, 0);
                cardCom = card.GetComponent<ItemFlipCard>();
                cardCom.InitFaceUped(-1, symbols[1], data.controller.GetSymbolOrder(symbols[1]), false);
                // Non-matching example: the first symbol on the left, the second on the right.
                card = NGUITools.AddChild(this.noMatchGo, cardPrefab);
                card.transform.localPosition = new Vector3(-166, -86, 0);
                cardCom = card.GetComponent<ItemFlipCard>();
                cardCom.InitFaceUped(-1, symbols[0], data.controller.GetSymbolOrder(symbols[0]), false);
                card = NGUITools.AddChild(this.noMatchGo, cardPrefab);
                card.transform.localPosition = new Vector3(18, -86, 0);
                cardCom = card.GetComponent<ItemFlipCard>();
                cardCom.InitFaceUped(-1, symbols[1], data.controller.GetSymbolOrder(symbols[1]), false);

                // The hints show the free turn cap and the refill interval formatted by
                // Global.timeFormatStrPlus.
                this.turnHintLab.text = Data.getArString("MemoryGame.TextTutorialPageBottom", new KArray(data.controller.MAX_FREE_TURN.ToString()));
                this.turnRecoHintLab.text = Data.getArString("MemoryGame.TextTutorialPageBottomRestore", new KArray(data.controller.MAX_FREE_TURN.ToString(), Global.timeFormatStrPlus(data.controller.TURN_REFILL_INTERVAL)));
            }
        }
    }
}
