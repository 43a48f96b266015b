/*
 * Draws a texture through a material built from the Custom/TwoPercentLayer shader, which gets two
 * colours and two fill rates, Percent and PrePercent. The setters only set flags. DrawTexture
 * passes changed rates and the texture to the material just before drawing, so the material is
 * updated only after a change. Nothing is drawn while both rates are zero or below.
 */
using UnityEngine;
using System.Collections;//提供系统的接口
using System;//c#的接口

/// <summary>
/// 长度可调,同时可以设置上一个的百分比颜色，
/// </summary>
public class TwoPercentPainter
{
    float _percent;
    public float Percent
    {
        get
        {
            return _percent;
        }
        set
        {
            // Changes smaller than 0.001 are ignored; for example, going from 0.5 to 0.5004 leaves
            // both the value and the flag unchanged.
            if (Math.Abs(_percent - value) < 0.001f)
            {
                return;
            }
            _percent = value;

            // Values above 1 are clamped to 1, and negatives are kept as they are. Any accepted
            // change sets the update flag.
            if (_percent > 1) _percent = 1;
            _needUpdate = true;
        }
    }

    float _prePercent;
    public float PrePercent
    {
        get
        {
            return _prePercent;
        }
        set
        {
            if (Math.Abs(_prePercent - value) < 0.001f)
            {
                return;
            }
            _prePercent = value;

            if (_prePercent > 1) _prePercent = 1;
            _needUpdate = true;
        }
    }    

    float _radians;

    Texture2D _tex;
    public Texture2D Tex
    {
        get
        {
            return _tex;
        }
        set
        {
            if (_tex == value) return;
            _tex = value;
            // This flag is consumed by DrawTexture, which sets _MainTex only then.
            _isNeedSetTex = true;            
        }
    }

    bool _isNeedSetTex;

    bool _needUpdate;
    Material _material;

    //当前渐变色，前一个渐变色
    public TwoPercentPainter(Color _firstColor, Color _secondColor)
    {
        Shader shader = Shader.Find("Custom/TwoPercentLayer");
        _material = new Material(shader);
        _material.SetColor("_FirstColor", _firstColor);
        _material.SetColor("_SecondColor", _secondColor);
    }

    //并没有让播放器去绘制，系统的自动绘制。比较省电.  顶部百分比绘制计算
    public void DrawTexture(Rect rect)
    {
        //双条百分比全为0时直接不更新
        if (_percent <= 0 && _prePercent <= 0) return;

        if (_needUpdate)
        {
            _material.SetFloat("_FirstRate", _percent);
            _material.SetFloat("_SecondRate", _prePercent);
            _needUpdate = false;
        }

        if (_isNeedSetTex)
        {
            _material.SetTexture("_MainTex", _tex);
            _isNeedSetTex = false;
        }

        // Draws _tex in rect through the material, so the shader's colours and rates decide what
        // appears.
        Graphics.DrawTexture(rect, _tex, _material);
    }
}
