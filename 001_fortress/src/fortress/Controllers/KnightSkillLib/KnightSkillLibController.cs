/*
 * Sits between knight-skill views and data. Awake creates the model, and requests go out through a
 * requester created by reflection from a type name. Each reply is written to the model before
 * every registered view is notified. Library data is fetched at most once per refresh interval;
 * calls inside it only tell views to redraw from the model. The player's chosen skills come from a
 * second helper that is also created by reflection.
 */
using fortress.DataClasses.KnightSkillLib;
using fortress.Models.KnightSkillLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using Views = fortress.Views.KnightSkillLib;

namespace fortress.Controllers.KnightSkillLib
{
    public class KnightSkillLibController : MonoBehaviour
    {
        [SerializeField]
        private bool mIsNetDebug;
        private KnightSkillLibModel mKnightSkillModel;
        private IKnightSkillLibNetRequest mNetRequester;
        private IKnightSkillLibJS mJSKnightSkillLib;
        /// <summary>
        /// next refresh time
        /// </summary>
        private long mNextRefreshDataTime = 0;
        /// <summary>
        /// Seconds between library fetches, compared against GameMainCS.unixtime().
        /// </summary>
        private readonly int Data_Refresh_Interval = 5;

        public static readonly int KNSkillFteId = 10;

        private List<Views.IKnightSkillLibView> mViews = new List<Views.IKnightSkillLibView>();

        /// <summary>
        /// Read from the model, so it works only after Init has run.
        /// </summary>
        public KNSkillFteItem FteSkillItem
        {
            get
            {
                return mKnightSkillModel.fteSkillItem;
            }
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Calling this again replaces the model and drops any library data already loaded.
        /// </summary>
        public void Init()
        {
            mKnightSkillModel = new KnightSkillLibModel(this);
        }

        /// <summary>
        /// Created once from the named type and then cached. If the type lookup fails it returns
        /// null, and the next access tries again.
        /// </summary>
        private IKnightSkillLibNetRequest NetRequester
        {
            get
            {
                if (mNetRequester == null)
                {
                    Type t = Global.GetType("Assembly-UnityScript.KnightSkillLibNetRequest");
                    
                    if(t != null)
                    {
                        object obj = Activator.CreateInstance(t);

                        if(obj != null)
                        {
                            mNetRequester = (IKnightSkillLibNetRequest)obj;
                        }
                    }
                }
                return mNetRequester;
            }
        }

        public bool IsNetDebug
        {
            get
            {
                return mIsNetDebug;
            }
            set
            {
                // Dropping the cached requester makes the next request look up the type and create
                // a new instance. Enabling debug also caps the frame rate at 20.
                mIsNetDebug = value;
                mNetRequester = null;

                if (mIsNetDebug)
                {
                    Application.targetFrameRate = 20;
                }
            }
        }

        public void ReqKnightSkillLibraryInfo()
        {
            // Example: a fetch at 1000 sets the next allowed time to 1005. A call at 1003 only
            // notifies views from the cached model, and a call at 1006 fetches again.
            if (GameMainCS.unixtime() > mNextRefreshDataTime)
            {
                NetRequester.ReqKnightSkillLibraryData(OnReqKnightSkillLibraryInfo);

                // This is set after the request call, so a requester that answers synchronously
                // has already notified the views.
                this.mNextRefreshDataTime = GameMainCS.unixtime() + this.Data_Refresh_Interval;
            }
            else
            {
                foreach(Views.IKnightSkillLibView view in mViews)
                {
                    view.OnReqKnightSkillLibraryInfo();
                }
            }
        }

        private void OnReqKnightSkillLibraryInfo(KNSkillLibNetReqData data)
        {
            mKnightSkillModel.InitLibData(data);
            mKnightSkillModel.fteSkillItem = data.fteItem;

            // Views are walked with foreach, so a view that registers or unregisters inside its
            // callback makes the List enumeration throw.
            foreach (Views.IKnightSkillLibView view in mViews)
            {
                view.OnReqKnightSkillLibraryInfo();
            }
        }

        public void ReqUnlocknightSkill(int skillType, int costPoint)
        {
            NetRequester.ReqUnlocknightSkill(skillType, costPoint, OnReqUnlockKnightSkill);
        }

        private void OnReqUnlockKnightSkill(KNSkillUnlockNetReqData data)
        {
            // A refused unlock changes nothing and notifies no view.
            if (data.isUnlock)
            {
                // The total is stored before the model and views are updated, so the views already
                // see the new total.
                mKnightSkillModel.totalPoint = data.totalPoint;
                mKnightSkillModel.OnUnlocknightKSkill(data);

                foreach (Views.IKnightSkillLibView view in mViews)
                {
                    view.OnReqUnlockKnightSkill(data);
                }
            }
        }

        /// <summary>
        /// Resolved and cached the same way as NetRequester, from its own type name.
        /// </summary>
        private IKnightSkillLibJS JSKnightSkillLib
        {
            get
            {
                if (mJSKnightSkillLib == null)
                {
                    Type t = Global.GetType("Assembly-UnityScript.KnightSkillLibJSImpl");

                    if (t != null)
                    {
                        object obj = Activator.CreateInstance(t);

                        if (obj != null)
                        {
                            mJSKnightSkillLib = (IKnightSkillLibJS)obj;
                        }
                    }
                }
                return mJSKnightSkillLib;
            }
        }

        /// <summary>
        /// view add to the controller
        /// </summary>
        public void RegistView(Views.IKnightSkillLibView view)
        {
            // Duplicates are ignored, so each view gets one notification per event, in
            // registration order.
            if (!mViews.Contains(view))
            {
                mViews.Add(view);
            }
        }

        public void UnRegistView(Views.IKnightSkillLibView view)
        {
            // Removing a view that was never registered does nothing.
            mViews.Remove(view);
        }

        public long GetTotalPoint()
        {
            return mKnightSkillModel.totalPoint;
        }

        public bool GetSkillsByRare(Constant.RareLevel rareLv, out List<KnightSkillData> skills)
        {
            return mKnightSkillModel.GetSkillsByRare(rareLv, out skills);
        }

        public bool GetSkill(int skillType, out KnightSkillData skill)
        {
            return mKnightSkillModel.GetKnightSkillData(skillType, out skill);
        }

        /// <summary>
        /// 玩家已经选取的技能集合
        /// </summary>
        public List<int> GetPlayerTechInfo()
        {
            return JSKnightSkillLib.GetPlayerTechInfo();
        }

        #region FTE

        /// <summary>
        /// Asks GUICommon whether FTE id KNSkillFteId, which is 10, is not yet done.
        /// </summary>
        public bool IsKNSkillFteNotDone()
        {
            return GUICommon.Instance.IsFteNotDone(KNSkillFteId);
        }
        #endregion
    }
}
