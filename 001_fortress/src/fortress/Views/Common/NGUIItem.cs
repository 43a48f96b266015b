/*
 * Base for UI items loaded from Resources. It instantiates a prefab under a parent, caches its
 * transform and game object, and tracks visibility in IsActive, so Show and Hide act only when
 * that state changes. Subclasses hook into Awake through AwakeInit.
 */
using UnityEngine;

namespace fortress.Views.Common
{
    public abstract class NGUIItem : MonoBehaviour
    {
        public static readonly string ResPath = string.Empty;

        private void Awake()
        {
            AwakeInit();
        }

        public static NGUIItem CreateNGUIItem(UnityEngine.Transform parentTf, string resPath)
        {
            // The new item is parented with zero local position and unit scale and left inactive.
            // IsActive is still false, so a later Show activates it.
            var go = Object.Instantiate(Resources.Load(resPath)) as GameObject;
            var item = go.GetComponent<NGUIItem>();
            if (item == null)
                Debug.LogError(string.Format("pane prefab : {0} has not NGUIItem component!", resPath));
            item.transform.parent = parentTf;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            NGUITools.SetActive(item.gameObject, false);
            return item;
        }

        private Transform mCacheTrans;
        public Transform CacheTrans
        {
            get
            {
                // Fetched on first use and reused afterwards.
                if(mCacheTrans == null)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
        }

        private GameObject mCacheGo;
        public GameObject CacheGo
        {
            get
            {
                if(mCacheGo == null)
                {
                    mCacheGo = gameObject;
                }
                return mCacheGo;
            }
        }

        public bool IsActive
        {
            get;
            private set;
        }

        protected virtual void AwakeInit()
        {
        }

        public virtual void Show()
        {
            if(IsActive)
            {
                return;
            }
            // SetActiveSelf changes only this object's own flag. IsActive changes only in these
            // methods, not when the object is toggled elsewhere.
            NGUITools.SetActiveSelf(gameObject, true);
            IsActive = true;
        }

        public virtual void Hide()
        {
            if(!IsActive)
            {
                return;
            }
            NGUITools.SetActiveSelf(gameObject, false);
            IsActive = false;
        }

        public virtual void HideAndClean()
        {
            // Unlike Hide, this runs whatever IsActive says and then destroys the object.
            NGUITools.SetActive(gameObject, false);
            IsActive = false;
            GameObject.Destroy(gameObject);
        }

        public virtual void SetVisiable(bool isVisiable)
        {
            if(isVisiable)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
