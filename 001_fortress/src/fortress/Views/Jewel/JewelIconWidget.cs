/*
 * Draws a jewel icon from up to three stacked sprite layers and a lock overlay. Init picks a
 * JewelIconScheme by category and level from schemeList and applies each layer's sprite name,
 * colour and scale, while InitLocked shows only the lock widget. The public alpha field is polled
 * every frame, and any change is pushed to the three layers through SetAlpha.
 */
using UnityEngine;
using fortress.Models.Jewel;
using fortress.Controllers.Jewel.GDS;

namespace fortress.Views.Jewel
{
  public class JewelIconWidget : MonoBehaviour
  {
    public enum IconLayer
    {
      Front,
      Middle,
      Back,
    }

    [UnityEngine.SerializeField]
    protected UIWidget front;

    [UnityEngine.SerializeField]
    protected UIWidget middle;

    [UnityEngine.SerializeField]
    protected UIWidget back;

    [UnityEngine.SerializeField]
    protected UIWidget locked;

    [UnityEngine.SerializeField]
    protected JewelIconSchemeList schemeList;

    /// <summary>
    /// 每帧检查alpha值，变化时应用到各层控件。
    /// </summary>
    public float alpha;
    /// <summary>
    /// 保存的alpha
    /// </summary>
    private float savedAlpha;

    public void InitWithJewelData(JewelData jewelData)
    {
      if (jewelData != null) {
        Init(jewelData.category, jewelData.level);
      }
    }

    public void InitLocked()
    {
      ToggleLock(true);
    }

    /// <summary>
    /// The lock overlay and the three layers exclude each other: enabling the lock hides front,
    /// middle and back, and disabling it shows them again.
    /// </summary>
    private void ToggleLock(bool enable)
    {
      if (locked != null) {
        NGUITools.SetActive(locked.gameObject, enable);
      }
      if (front != null) {
        NGUITools.SetActive(front.gameObject, !enable);
      }
      if (middle != null) {
        NGUITools.SetActive(middle.gameObject, !enable);
      }
      if (back != null) {
        NGUITools.SetActive(back.gameObject, !enable);
      }
    }

    public void Init(int category, int level)
    {
      ToggleLock(false);
      
      if (schemeList != null) {
        // Without a schemeList the layers are made visible but keep their previous look.
        JewelIconScheme scheme = schemeList.GetSchema(category, level);
        
        if (front != null) {
          ApplySchemeToWidget(front, scheme, IconLayer.Front);
        }
        
        if (middle != null) {
          ApplySchemeToWidget(middle, scheme, IconLayer.Middle);
        }
        
        if (back != null) {
          ApplySchemeToWidget(back, scheme, IconLayer.Back);
        }

      }
    }

    private void ApplySchemeToWidget(UIWidget widget, JewelIconScheme scheme, IconLayer layer)
    {
      // Sprite name and colour are applied only when the widget is a UISprite. The scheme's scale
      // is applied to any widget, with z kept at 1.
      UISprite s = widget as UISprite;
      if (s != null) {
        if (layer == IconLayer.Back) {
          widget.color = scheme.backColor;
          s.spriteName = scheme.iconNameBack;
        } else if (layer == IconLayer.Middle) {
          widget.color = scheme.middleColor;
          s.spriteName = scheme.iconNameMiddle;
        } else if (layer == IconLayer.Front) {
          widget.color = scheme.frontColor;
          s.spriteName = scheme.iconNameFront;
        }
      }

      widget.transform.localScale = new Vector3(scheme.scale, scheme.scale, 1f);
    }

    private void Update()
    {
      UpdateAlpha();
    }

    private void UpdateAlpha()
    {
      // Code or the inspector can set the public field directly, and the layers are updated only
      // on frames where it differs from the last applied value.
      if (alpha != savedAlpha) {
        SetAlpha(alpha);
      }
    }

    public void SetAlpha(float alpha)
    {
      this.alpha = alpha;
      if (front != null) { front.alpha = alpha; }
      if (middle != null) { middle.alpha = alpha; }
      if (back != null) { back.alpha = alpha; }
      // Recorded last so the next Update sees no difference and does not reapply. The locked
      // widget is never faded.
      savedAlpha = alpha;
    }
  }
}
