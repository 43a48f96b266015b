/*
 * Specializes the container for a menu pane. InitWithObject clones the prefab and looks up its
 * NGUIMenuPane. It forwards the pane's close, buy and SODA clicks to this container's public
 * actions, hands the object to the pane, and shows it. PopNGUIMenuPane hides the pane. When the
 * hide ends, it raises the registered hide-end callbacks and unloads the clone.
 */
using fortress ;
using UnityEngine ;
using fortress.Views.Common ;
using System ;

public class NGUIMenuContainer : NGUIContainer
{
	public Action closeBtnClick ;
	public Action buyMiyinClick ;
	public Action SODABtnClick ;

	protected NGUIMenuPane nGUIMenuPane ;
	
	public void RegistHideNGUIMenuEndEvt( Action onUnloadObjectEnd ){
		mOnNGUIMenuPaneHideEnd += onUnloadObjectEnd;
	}

	private event Action mOnNGUIMenuPaneHideEnd ;
	
	public virtual void InitWithObject( object obj ){
		base.Init();
		
		if( clonedObject != null ) {
			nGUIMenuPane = clonedObject.GetComponent<NGUIMenuPane>();
			
			if( nGUIMenuPane == null ) {
				return ;
			}

			// The pane calls a wrapper, not the action itself, so callers can assign or replace
			// the public actions after init, and a null action is simply skipped.
			nGUIMenuPane.closeBtnClick = delegate{
				if( closeBtnClick != null ){
					closeBtnClick();
				}
			};
			
			nGUIMenuPane.buyMiyinClick = delegate{
				if( buyMiyinClick != null ){
					buyMiyinClick();
				}
			};
			
			nGUIMenuPane.SODABtnClick = delegate{
				if( SODABtnClick != null ){
					SODABtnClick();
				}
			};
		
			nGUIMenuPane.InitWithObject( obj );

			nGUIMenuPane.Show();
		}
	}

	public void PopNGUIMenuPane(){
		nGUIMenuPane.RegistHideEndEvt(delegate( NGUIPaneBase pane ){
			if( mOnNGUIMenuPaneHideEnd != null){
				mOnNGUIMenuPaneHideEnd();
				UnloadObject();
			}
		});
		nGUIMenuPane.Hide();
	}

	public void ClearEventHook(){
		mOnNGUIMenuPaneHideEnd = null;
	}

	public override void UnloadObject()
	{
		if( clonedObject != null ) {
			// When a pane exists, it is torn down through CleanImmediately instead of Destroy,
			// after the hide-end callbacks are dropped.
			if( nGUIMenuPane != null ){
				ClearEventHook();
				nGUIMenuPane.CleanImmediately();
				nGUIMenuPane = null;
			}else{
				GameObject.Destroy(clonedObject) ;
			}
			clonedObject = null ;
		}
	}

	public void SetNGUIMenuDisabled( bool isDisable ){
		if( nGUIMenuPane != null ){
			nGUIMenuPane.SetDisable( isDisable );
		}
	}
}
