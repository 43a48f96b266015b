/*
 * On Awake, assigns the serialized font as the TrueType font of every UILabel on this object and
 * its children, inactive ones included.
 */
using UnityEngine;

namespace Assets.Script.Common
{
    /// <summary>
    /// 将所有子节点（含未激活）上的UILabel字体替换为AndroidFont
    /// </summary>
    public class ModifyChildrenUiLablesForAndroidFont : MonoBehaviour
    {
        [SerializeField]
        protected Font AndroidFont;

        protected void Awake()
        {
            var uiLabels = GetComponentsInChildren<UILabel>(true);
            foreach (var uiLabel in uiLabels)
                uiLabel.trueTypeFont = AndroidFont;
        }

    }
}
