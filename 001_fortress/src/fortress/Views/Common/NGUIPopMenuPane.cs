/*
 * Wraps a content pane in a pop-up frame with a close button. On Show, the frame waits until the
 * content pane starts its own show, then the frame and the shared widget appear together. An
 * optional collider blocks input for as long as the show animation runs. Hiding the frame hides
 * the content pane once the frame's hide ends.
 */
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIPopMenuPane : NGUIMenuPane
    {
        [SerializeField]
        protected NGUIPaneBase contentPane;
		[SerializeField]
		protected GameObject commonWidgetGo;
        [SerializeField]
		protected UIButton CloseBtn;
		[SerializeField]
		protected UITexture bottomBgTex;
		[SerializeField]
        protected UISprite frameBgSp;
        [SerializeField]
        protected int popMenuHeight;
        [SerializeField]
        protected BoxCollider inputMask;

        public override void Init()
        {
			// Replaces any click handlers set on the prefab, so the close button only runs
			// HideAndClean, which here calls CloseMenu.
			CloseBtn.onClick = new System.Collections.Generic.List<EventDelegate>() {new EventDelegate(HideAndClean)};
			// Forced off before base.Init, so NGUIMenuPane builds no header.
			haveMenuHead = false;
			if (contentPane == null)
            {
                // When none was assigned, this object is searched first and then its children.
                contentPane = GetComponent<NGUIPaneBase>();
                if (contentPane == null)
                {
                    contentPane = GetComponentInChildren<NGUIPaneBase>();
                }
            }
			
            base.Init();
        }

		protected override void OnInitWithData(object obj)
		{
			base.OnInitWithData(obj);
			
			contentPane.InitWithObject(obj);
		}

        public void SetPopMenuHeigth(int height)
        {
            if (frameBgSp != null)
            {
                // With height 400, the frame becomes 404, the bottom texture 394, and the close
                // button's y is 200 - 39 = 161.
                frameBgSp.height = height + 4;
            }
            if (bottomBgTex != null)
            {
                bottomBgTex.height = height - 6;
            }
            Vector3 tmp = CloseBtn.transform.localPosition;
            tmp.y = Mathf.RoundToInt(height / 2f) - 39;
            CloseBtn.transform.localPosition = tmp;
        }

        void ShowCommonWidget()
        {
            if (commonWidgetGo != null)
            {
                NGUITools.SetActive(commonWidgetGo, true);
            }
        }

        void HideCommonWidget()
        {
            if (commonWidgetGo != null)
            {
                NGUITools.SetActive(commonWidgetGo, false);
            }
        }

        public override void Show()
        {
            if(IsActive)
            {
                return;
            }

            HideCommonWidget();
            if(contentPane != null)
            {
                // The content object is switched off before its Show, and the frame's own base
                // Show runs inside the show-start callback.
                NGUITools.SetActiveSelf(contentPane.gameObject, false);
                contentPane.RegistShowStartEvt(()=>
                    {
                        ShowCommonWidget();
                        base.Show();
                    });
                contentPane.Show();
            }
            else
            {
                base.Show();
            }
            CoHelper.Instance.StartCo(BlockInputInShowAni());
        }

        private System.Collections.IEnumerator BlockInputInShowAni()
        {
            if(inputMask == null)
            {
                yield break;
            }
            inputMask.enabled = true;

            // GetShowDuration is the frame animationCom's show time, or 0 when there is none.
            yield return new WaitForSeconds(GetShowDuration());
            if(this == null)
            {
                yield break;
            }
            inputMask.enabled = false;
        }

        public override void Hide()
        {
            if(contentPane != null)
            {
                // Registered before base.Hide, so the content is hidden without animation once the
                // frame's hide ends, even when that happens at once.
                RegistHideEndEvt((pane)=>{contentPane.HideImmediately ();});
            }
            base.Hide();
        }
        
        public override void HideImmediately()
        {
            if(contentPane != null)
            {
                contentPane.HideImmediately();
            }
            base.HideImmediately();
        }

        
		public override void HideAndClean()
		{
			// Clearing the handlers stops further clicks from calling CloseMenu again.
			CloseBtn.onClick.Clear();
			CloseMenu();
		}
        
        public override void CleanImmediately()
        {
            if(contentPane != null)
            {
                // The content is cleaned first, then the frame through the base path, which clears
                // events and destroys it.
                contentPane.CleanImmediately();
            }
            base.CleanImmediately();
        }
    }
}
