/*
 * A strip of buttons, each with an optional label, slides sideways from the left or right edge. It
 * switches between a folded view that shows only the first button added and an expanded view that
 * shows all of them. Init sets the direction and wires the arrow and default buttons to Expand and
 * Fold. AddBtn and AddLabel fill two parallel lists, and AutoAlignBtn must then run to lay them
 * out and size the panel. Expand and Fold only change the state, Update slides the panel 10 units
 * per call to its end position, and Draw chooses what to show from the state.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Array = UnityScript.Lang.Array;

[Serializable]
public class ButtonGroup : ComposedUIObj
{
    /// <summary>
    /// Drawn tinted black behind the buttons, and only while the group holds more than one button.
    /// </summary>
    public Label backGroud;

    public Button leftBtn;

    public Button rightBtn;

    public Button upBtn;

    public Button downBtn;

    /// <summary>
    /// Expands the group on click; drawn only in the folded resting state when there is more than
    /// one button.
    /// </summary>
    public Button defaultBtn;

    /// <summary>
    /// Set by Init. It decides which arrow expands and which folds, the list order in AddBtn and
    /// AddLabel, the layout in AutoAlignBtn and the slide limits in Update.
    /// </summary>
    private MoveDirect moveDir;

    /// <summary>
    /// Expand and Fold are sliding states that Update advances; Expand_Normal and Fold_Normal are
    /// resting states that Update leaves alone.
    /// </summary>
    public MoveState moveState;

    /// <summary>
    /// Buttons in display order, appended for Left and Up and prepended for Right and Down. The
    /// first button added therefore sits at index 0 for Left and at the last index for Right, which
    /// is where Draw's folded view looks for it.
    /// </summary>
    private Array objList;

    private Array labelList;

    private Rect displayRect;

    /// <summary>
    /// Counts AddBtn calls only, not labels, and Clear resets it to zero. The layout widths, the
    /// folded-view index and every more-than-one check in Draw use it.
    /// </summary>
    public int btnNum;

    /// <summary>
    /// Must run before AddBtn, AddLabel or Update, because it creates the lists and fixes the
    /// direction. The group starts folded at rest. Only Left and Right wire the arrows: the
    /// expanding arrow is made visible and the opposite arrow folds.
    /// </summary>
    public virtual void Init(MoveDirect dir)
    {
        base.Init();
        moveDir = dir;
        moveState = MoveState.Fold_Normal;
        objList = new Array();
        labelList = new Array();
        defaultBtn.OnClick = (Action)Expand;
        btnNum = 0;
        switch (moveDir)
        {
            case MoveDirect.Left:
                leftBtn.OnClick = (Action)Expand;
                rightBtn.OnClick = (Action)Fold;
                leftBtn.SetVisible(true);
                break;
            case MoveDirect.Right:
                rightBtn.OnClick = (Action)Expand;
                leftBtn.OnClick = (Action)Fold;
                rightBtn.SetVisible(true);
                break;
        }
    }

    [Serializable]
    public enum MoveDirect
    {
        Left,

        Right,

        Up,

        Down
    }

    [Serializable]
    public enum MoveState
    {
        Expand_Normal,

        Expand,

        Fold,

        Fold_Normal
    }

    /// <summary>
    /// Hides the arrow that expanded the group, so it stays hidden during the slide and while
    /// expanded. Update shows it again only when a fold finishes.
    /// </summary>
    private void Expand()
    {
        moveState = MoveState.Expand;
        switch (moveDir)
        {
            case MoveDirect.Left:
                leftBtn.SetVisible(false);
                break;
            case MoveDirect.Right:
                rightBtn.SetVisible(false);
                break;
        }
    }

    /// <summary>
    /// Only switches the state; Update performs the slide and restores the expand arrow at the end.
    /// </summary>
    private void Fold()
    {
        moveState = MoveState.Fold;
    }

    /// <summary>
    /// The insertion order set here is what Draw relies on for the folded view (see objList).
    /// </summary>
    public virtual void AddBtn(UIObject obj)
    {
        switch (moveDir)
        {
            case MoveDirect.Left:
                objList.Add(obj);
                break;
            case MoveDirect.Up:
                objList.Add(obj);
                break;
            case MoveDirect.Right:
                objList.unshift(obj);
                break;
            case MoveDirect.Down:
                objList.unshift(obj);
                break;
        }
        btnNum++;
    }

    public virtual void AddLabel(UIObject obj)
    {
        switch (moveDir)
        {
            case MoveDirect.Left:
                labelList.Add(obj);
                break;
            case MoveDirect.Up:
                labelList.Add(obj);
                break;
            case MoveDirect.Right:
                labelList.unshift(obj);
                break;
            case MoveDirect.Down:
                labelList.unshift(obj);
                break;
        }
    }

    /// <summary>
    /// Call after every button and label has been added, because the sizes come from btnNum. Each
    /// slot is 85 wide. With Left and three buttons, the buttons sit at x 40, 125 and 210 and the
    /// labels at 55, 140 and 225. The panel width is 3*85+80 = 335, the right arrow is at 295, the
    /// background is 295 wide starting at 52, and the panel is parked at x 515.
    /// </summary>
    public virtual void AutoAlignBtn()
    {
        int i = 0;
        switch (moveDir)
        {
            case MoveDirect.Left:
                i = 0;
                while (i < objList.length)
                {
                    if (objList[i] != null)
                    {
                        (objList[i] as UIObject).rect.x = i * 85 + 40;
                        (objList[i] as UIObject).rect.y = 0f;
                        (objList[i] as UIObject).SetVisible(true);
                    }
                    i++;
                }
                for (i = 0; i < labelList.length; i++)
                {
                    if (labelList[i] != null)
                    {
                        (labelList[i] as UIObject).rect.x = i * 85 + 55;
                        (labelList[i] as UIObject).rect.y = 55f;
                        (labelList[i] as UIObject).SetVisible(true);
                    }
                }
                rect.x = 515f;
                rect.width = btnNum * 85 + 80;
                rightBtn.rect.x = btnNum * 85 + 40;
                backGroud.rect.width = rect.width - 40f;
                backGroud.rect.x = 52f;
                break;
            // With Right and three buttons, the buttons sit at x 65, 150 and 235 and the labels at
            // 70, 155 and 240. The width is 355, the panel x is 125 - 355 = -230, and the
            // background sits at x 303 with width -315.
            case MoveDirect.Right:
                i = 0;
                while (i < objList.length)
                {
                    if (objList[i] != null)
                    {
                        (objList[i] as UIObject).rect.x = (i + 1) * 85 - 20;
                        (objList[i] as UIObject).rect.y = 0f;
                        (objList[i] as UIObject).SetVisible(true);
                    }
                    i++;
                }
                for (i = 0; i < labelList.length; i++)
                {
                    if (labelList[i] != null)
                    {
                        (labelList[i] as UIObject).rect.x = (i + 1) * 85 - 15;
                        (labelList[i] as UIObject).rect.y = 64f;
                        (labelList[i] as UIObject).SetVisible(true);
                    }
                }
                // The width must be set first, because the folded x on the next line is computed
                // from it.
                rect.width = (float)(btnNum * 85 + 100);
                rect.x = 125 - rect.width;
                rightBtn.rect.x = btnNum * 85 + 24;
                backGroud.rect.width = -(rect.width - 40f);
                backGroud.rect.x = rect.width - 52f;
                break;
            case MoveDirect.Up:
                break;
            case MoveDirect.Down:
                break;
        }
    }

    /// <summary>
    /// Moves 10 units per call, so a slide of D units takes about D/10 updates. Each Left and Right
    /// branch clamps on overshoot and switches to the matching resting state.
    /// </summary>
    public override void Update()
    {
        switch (moveState)
        {
            case MoveState.Fold:
                switch (moveDir)
                {
                    // Folding Left slides back to the x 515 set by AutoAlignBtn, then shows the
                    // expand arrow again.
                    case MoveDirect.Left:
                        rect.x = rect.x + 10f;
                        if (!(rect.x < 515f))
                        {
                            rect.x = 515f;
                            moveState = MoveState.Fold_Normal;
                            leftBtn.SetVisible(true);
                        }
                        break;
                    // Folding Right slides back to 125 - width, the same folded x that
                    // AutoAlignBtn sets.
                    case MoveDirect.Right:
                        rect.x = rect.x - 10f;
                        if (!(rect.x > 125 - rect.width))
                        {
                            rect.x = 125 - rect.width;
                            moveState = MoveState.Fold_Normal;
                            rightBtn.SetVisible(true);
                        }
                        break;
                    case MoveDirect.Up:
                        rect.y = rect.y + 10f;
                        break;
                    case MoveDirect.Down:
                        rect.y = rect.y - 10f;
                        break;
                }
                break;
            case MoveState.Expand:
                switch (moveDir)
                {
                    // Expanding Left stops when the right edge reaches x 640. For width 335 that
                    // is x 305, which is 21 updates from 515 (515 - 21*10 = 305).
                    case MoveDirect.Left:
                        rect.x = rect.x - 10f;
                        if (!(rect.x > 640f - rect.width))
                        {
                            rect.x = 640f - rect.width;
                            moveState = MoveState.Expand_Normal;
                        }
                        break;
                    // Expanding Right stops at x -30, which is 20 updates from the -230 of the
                    // three-button example.
                    case MoveDirect.Right:
                        rect.x = rect.x + 10f;
                        if (!(rect.x < -30f))
                        {
                            rect.x = -30f;
                            moveState = MoveState.Expand_Normal;
                        }
                        break;
                    case MoveDirect.Up:
                        rect.y = rect.y - 10f;
                        break;
                    case MoveDirect.Down:
                        rect.y = rect.y + 10f;
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Empties both lists and the count but leaves the state, position and size unchanged, so
    /// AutoAlignBtn is needed again after re-adding.
    /// </summary>
    public override void Clear()
    {
        objList.clear();
        labelList.clear();
        btnNum = 0;
    }

    /// <summary>
    /// Always returns 0 and draws nothing when hidden or empty. Children use coordinates relative
    /// to rect inside the GUI group, which clips them to it.
    /// </summary>
    public override int Draw()
    {
        if (!visible)
        {
            return 0;
        }
        if (btnNum == 0)
        {
            return 0;
        }
        GUI.BeginGroup(rect);
        if (btnNum > 1)
        {
            // The previous GUI tint is saved and restored so that only the background is drawn
            // black.
            Color color = GUI.color;
            GUI.color = Color.black;
            backGroud.Draw();
            GUI.color = color;
        }
        // While sliding either way and while expanded at rest, every button and label is drawn,
        // and the group clips whatever lies outside rect.
        if (moveState == MoveState.Expand || moveState == MoveState.Expand_Normal || moveState == MoveState.Fold)
        {
            for (int i = 0; i < objList.length; i++)
            {
                (objList[i] as UIObject).Draw();
            }
            for (int j = 0; j < labelList.length; j++)
            {
                if (labelList[j] != null)
                {
                    (labelList[j] as UIObject).Draw();
                }
            }
        }
        else if (moveState == MoveState.Fold_Normal)
        {
            // Folded at rest, only the first-added button and its label are drawn: index 0 for
            // Left and btnNum - 1 for Right. The labels are indexed by button count.
            if (btnNum > 1)
            {
                defaultBtn.Draw();
            }
            switch (moveDir)
            {
                case MoveDirect.Left:
                    if (objList[0] != null)
                    {
                        (objList[0] as UIObject).Draw();
                    }
                    if (labelList[0] != null)
                    {
                        (labelList[0] as UIObject).Draw();
                    }
                    break;
                case MoveDirect.Right:
                    if (btnNum > 0)
                    {
                        if (objList[btnNum - 1] != null)
                        {
                            (objList[btnNum - 1] as UIObject).Draw();
                        }
                        if (labelList[btnNum - 1] != null)
                        {
                            (labelList[btnNum - 1] as UIObject).Draw();
                        }
                    }
                    break;
            }
        }
        // The arrows are drawn only when there is more than one button to reveal.
        if (btnNum > 1)
        {
            leftBtn.Draw();
            rightBtn.Draw();
        }
        GUI.EndGroup();
        return 0;
    }
}
