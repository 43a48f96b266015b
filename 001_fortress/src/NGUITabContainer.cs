/*
 * Ties an NGUI pane to tab selection. Setting IsTabSelected to true runs Init and shows the pane,
 * making the container visible when the show starts. Setting it to false hides the pane and makes
 * the container invisible when the hide ends. Draw renders only while initialized and selected.
 * OnBackButton passes the press to the pane if the pane implements IContentPaneOnBackBtn, and
 * returns false otherwise.
 */
using UnityEngine;
using fortress.Views.Common;

public class NGUITabContainer : NGUIContainer
{
	private NGUIPaneBase mNGUIPane ;

	public interface IContentPaneOnBackBtn{
		bool OnBackButton();
	}

	public bool IsTabSelected{
		get{
			return mIsTabSelected ;
		}
		set{
			mIsTabSelected = value;
			if(mIsTabSelected == true) {
				ShowNGUITab() ;
			}else {
				HideNGUITab() ;
			}
		}
	}
	
	private bool mIsTabSelected = false ;
	
	
	public override void Init()
    {
        // This guard lets ShowNGUITab call Init on every selection without cloning again while a
        // clone exists.
        if( !initialized ) {
			base.Init();
	          mNGUIPane = clonedObject.GetComponent<NGUIPaneBase>();
        }
    }
	
	
	private void ShowNGUITab() {
        Init();
        if(mNGUIPane != null ) {
			mNGUIPane.RegistShowStartEvt(delegate () {
                SetVisible(true);
            });

            mNGUIPane.Show() ;
        }
    }


    private void HideNGUITab() {
        if (mNGUIPane != null) {
            mNGUIPane.RegistHideEndEvt(delegate (NGUIPaneBase pane) {
                SetVisible(false);
            });
            mNGUIPane.Hide();
        }
    }


    public override void UnloadObject() {
        // 非アクティブ化して終了
        if (mNGUIPane != null) {
            mNGUIPane.CleanImmediately();
            clonedObject = null;
        }
        else {
			base.UnloadObject();
        }
    }


    public override int Draw() {
        if( initialized && IsTabSelected ) {
			return base.Draw();
	    }
		else {
			return -1;
		}
    }

	public virtual bool OnBackButton () {
		bool isProcessed = false;

		if( mNGUIPane != null ){
			var contentPaneOnBackBtn = mNGUIPane as IContentPaneOnBackBtn ;
			if( contentPaneOnBackBtn != null ) {
				return contentPaneOnBackBtn.OnBackButton();
			}
		}

		return isProcessed;
	}
}
