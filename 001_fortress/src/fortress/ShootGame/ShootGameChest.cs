/*
 * Runs each reward chest as a small state machine. The menu only writes an enum through SetState.
 * The active state object polls that enum in Update, and when it sees a value it reacts to, it
 * builds the next state object and swaps it in through SwitchToNextState. The path runs Normal,
 * Hover on Actived, Hit, then ShowReward, which flies the reward icon to the menu's final icon
 * position and reports through onShowRewardFinished. Clicks report the chest's ID through
 * onSelect.
 */
using UnityEngine;
using System.Collections;
using fortress.ShootGame.VO;
using System;

namespace fortress.ShootGame
{
    public class ShootGameChest : MonoBehaviour
    {
        public int ID;
        public ShootGameReward reward;
        public UISprite sptChest;
        public UISprite sptShadow;
        public UISprite sptSelected;
        public Transform tranForHit;

        public AudioClip audio_dropItem;

        /// <summary>
        /// Both callbacks are assigned by the menu: onSelect receives the ID on click, and
        /// onShowRewardFinished is fired by the show-reward state when the icon arrives.
        /// </summary>
        internal Action<int> onSelect;
        internal Action onShowRewardFinished;
        /// <summary>
        /// Holds the requested state written by SetState. The state classes only read it, so a
        /// change takes effect on the next Update.
        /// </summary>
        private ShootGameChestState currentState;


        private IChestState chestState;

        void Start()
        {
            InitToDefault();
        }

        void Update()
        {
            if (chestState != null) chestState.Update();
        }

        /// <summary>
        /// Starts in Closed with the Normal state object. Normal does not react to Closed, so the
        /// chest stays idle until Actived or Hit is set.
        /// </summary>
        private void InitToDefault()
        {
            SetState(ShootGameChestState.Closed);
            ChestState_Normal state = new ChestState_Normal(this);
            SwitchToNextState(state);
        }



        public void OnChestClicked()
        {
            Debug.Log("Clicked...  " + ID);
            if (onSelect != null) onSelect(ID);
        }

        internal void SetState(ShootGameChestState state)
        {
            currentState = state;
        }

        private void InvokeShowRewardFinish()
        {
            MonoBehaviour.print("invoke ed ");
            if (onShowRewardFinished != null) onShowRewardFinished();
        }

        /// <summary>
        /// Calls OnExit on the old state before OnEnter on the new one. The check skips OnExit when
        /// the same object is passed again, though every call shown passes a fresh instance.
        /// </summary>
        private void SwitchToNextState(IChestState state)
        {
	        if (chestState != null && chestState != state)
            {
		        chestState.OnExit ();
            }
	        chestState = state;
	        chestState.OnEnter ();
        }

        /// <summary>
        /// Base for the state objects. It holds the owning chest and the Animator on sptChest, if
        /// there is one, and wraps the idle, hover and shock triggers so states can fire them
        /// without null checks.
        /// </summary>
        private abstract class IChestState
        {
            protected const int WIDTH_MagicCircle_Normal = 112;
            protected const int HEIGHT_MagicCircle_Normal = 68;

            protected const int WIDTH_MagicCircle_Max = 143;
            protected const int HEIGHT_MagicCircle_Max = 92;

            protected const int WIDTH_NotSelected = 103;
            protected const int HEIGHT_NotSelected = 107;

            protected const int WIDTH_Selected = 174;
            protected const int HEIGHT_Selected = 174;

            // animation
            protected ShootGameChest chest;
            private Animator anim_chest;

            internal abstract void OnEnter();

            private readonly string aniIdleName = "SwitchNormal";
            private readonly string aniShockName = "SwitchShock";
            private readonly string aniHoverName = "SwitchHover";
            
            internal IChestState(ShootGameChest chest)
            {
		        this.chest = chest;
                if (chest.sptChest != null)
                {
                    anim_chest = chest.sptChest.GetComponent<Animator>();
                }
	            
            }
            
            internal virtual void Update()
            {
            }
            
            internal virtual void OnExit()
            {
            }

            protected void PlayShockAnimation()
            {
                if (anim_chest != null)
                {
                    anim_chest.SetTrigger(aniShockName);
                }
            }

            protected void PlayHoverAnimation()
            {
                if (anim_chest != null)
                {
                    anim_chest.SetTrigger(aniHoverName);
                }
            }

            protected void PlayIdleAnimation()
            {
                if (anim_chest != null)
                {
                    anim_chest.SetTrigger(aniIdleName);
                }
            }
        }

        private class ChestState_Normal : IChestState
        {
            internal ChestState_Normal(ShootGameChest chest)
                : base(chest)
            {
            }

            /// <summary>
            /// Hides the selection sprite and the reward, then stops and resets any RotateArroundZ
            /// above the chest. sptSelected and reward must be assigned, or this throws.
            /// </summary>
            internal override void OnEnter()
            {
                chest.sptSelected.gameObject.SetActive(false);
                chest.reward.gameObject.SetActive(false);
                RotateArroundZ rotateZ = NGUITools.FindInParents<RotateArroundZ>(chest.gameObject);
                if (rotateZ != null)
                {
                    rotateZ.StopRotate();
                    rotateZ.Reset();
                }
            }

            /// <summary>
            /// Hit wins over Actived. Any other value, Closed included, leaves the chest in this
            /// state.
            /// </summary>
            internal override void Update()
            {
                if (chest.currentState == ShootGameChestState.Hit)
                {
                    ChestState_Hit state_Hit = new ChestState_Hit(chest);
                    chest.SwitchToNextState(state_Hit);
                }
                else if(chest.currentState == ShootGameChestState.Actived)
                {
                    ChestState_Hover hover = new ChestState_Hover(chest);
                    chest.SwitchToNextState(hover);
                }
            }

             
        }

        private class ChestState_Hover : IChestState
        {
            internal ChestState_Hover(ShootGameChest chest)
                : base(chest)
            {
            }
            internal override void OnEnter()
            {
		        if(chest.sptChest != null)
                {
                    // A random delay of up to 0.8 s staggers the hover trigger across chests that
                    // are activated in the same frame.
                    float rs = UnityEngine.Random.Range(0f, 0.8f);
                    chest.StartCoroutine (DelayPlayAnimation (rs));

                }
            }

            private IEnumerator DelayPlayAnimation (float seconds)
            {
                yield return new WaitForSeconds (seconds);
                PlayHoverAnimation ();
            }

            /// <summary>
            /// Leaving for Normal also fires the idle trigger, and leaving for Hit fires the shock
            /// trigger.
            /// </summary>
            internal override void Update()
            {
                if (chest.currentState == ShootGameChestState.Normal)
                {
			        ChestState_Normal normal = new ChestState_Normal (chest);
			        chest.SwitchToNextState (normal);
                    PlayIdleAnimation();
                }
                else if(chest.currentState == ShootGameChestState.Hit)
                {
			        ChestState_Hit hit = new ChestState_Hit (chest);
			        chest.SwitchToNextState (hit);
			        PlayShockAnimation ();
                }
            }

            internal override void OnExit ()
            {
            }
        }

        private class ChestState_Hit : IChestState
        {
            /// <summary>
            /// Counts time since entering, and stops counting once it reaches minSpanedTime.
            /// </summary>
            private float spanedTime;
            private float minSpanedTime = 1.5f;

            internal ChestState_Hit(ShootGameChest chest)
                : base(chest)
            {
            }
            internal override void OnEnter()
            {
                PlayShockAnimation();
                spanedTime = 0f;
            }

            internal override void Update()
            {
                if (spanedTime < minSpanedTime)
                {
                    spanedTime += Time.deltaTime;
                }

                // ShowReward is only acted on after 1.5 s, so the shock plays at least that long.
                // For example, if the result arrives 0.4 s after the hit, the switch waits about
                // 1.1 s more.
                if (chest.currentState == ShootGameChestState.ShowReward && spanedTime >= minSpanedTime)
                {
                    ChestState_ShowReward showReward = new ChestState_ShowReward(chest);
                    chest.SwitchToNextState(showReward);
                }
            }

            /// <summary>
            /// Returns the chest animation to idle when the reward starts showing.
            /// </summary>
            internal override void OnExit ()
            {
                PlayIdleAnimation ();
            }
        }

        private class ChestState_ShowReward : IChestState
        {
            private Transform finalTransForIcon;
            private float spanedTime;
            private Transform transRoot;
            private Vector3 targetPos;
            private float speed = 180f;
            private float waitTime = 1f;

            internal ChestState_ShowReward(ShootGameChest chest)
                : base(chest)
            {
            }
            /// <summary>
            /// Shows the reward and the selection sprite, starts any RotateArroundZ above the
            /// chest, and plays the drop sound. It also works out the fly-to point from the menu's
            /// static final icon transform.
            /// </summary>
            internal override void OnEnter()
            {
                spanedTime = 0f;
                chest.reward.gameObject.SetActive(true);

                chest.sptSelected.gameObject.SetActive(true);
                RotateArroundZ rotateZ = NGUITools.FindInParents<RotateArroundZ>(chest.gameObject);
                if (rotateZ != null)
                {
                    rotateZ.StartRotate();
                }

                finalTransForIcon = ShootGameMenu.GetFinalTransformOfRewardIcon();
                transRoot = NGUITools.GetRoot(chest.gameObject).transform;

                // The target is in the chest's local space, but it is compared with the reward's
                // localPosition, which is in the reward's parent space; the two agree when the
                // reward's parent is the chest.
                targetPos = chest.transform.InverseTransformPoint(finalTransForIcon.position);

                if (chest.audio_dropItem != null)
                {
                    SoundMgr.instance().PlayEffect(chest.audio_dropItem, false);
                }
               
            }

            /// <summary>
            /// Holds the reward in place for waitTime (1 s) before it starts moving.
            /// </summary>
            internal override void Update()
            {
                if (spanedTime < waitTime)
                {
                    spanedTime += Time.deltaTime;
                    return;
                }


                MoveRewardIcon();
            }

            /// <summary>
            /// Moves at speed units per second toward targetPos, so a reward 360 units away takes
            /// about 2 s at 180. Within 0.5 units it snaps to the target and invokes the finish
            /// callback.
            /// </summary>
            private void MoveRewardIcon()
            {
                Vector3 current = chest.reward.transform.localPosition;
                float dis = Vector3.Distance(current, targetPos);

                if (dis < 0.5f)
                {
                    chest.reward.transform.localPosition = targetPos;
                    chest.InvokeShowRewardFinish();
                }
                else
                {
                    chest.reward.transform.localPosition = Vector3.MoveTowards(chest.reward.transform.localPosition, targetPos, speed * Time.deltaTime);
                }
            }

            /// <summary>
            /// Hides the reward and returns it to the chest's origin for the next showing.
            /// </summary>
            internal override void OnExit ()
            {
                chest.reward.gameObject.SetActive(false);
                chest.reward.transform.localPosition = Vector3.zero;
            }
        }
    }
}
