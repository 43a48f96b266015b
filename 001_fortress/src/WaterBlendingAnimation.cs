/*
 * Scrolls three texture layers of one material at their own UV speeds and swings the top tint
 * alpha back and forth between two values. Awake fetches the material, then Start calls Play,
 * which runs a coroutine that updates the offsets and alpha once per frame. The loop runs for as
 * long as the material reference is not null.
 */
using UnityEngine;
using System.Collections;

public class WaterBlendingAnimation: MonoBehaviour 
{
	Material material;//动画材质球
	public Vector2 topSpeed;//上层UV速度
	public Vector2 midSpeed;//中层UV速度
	public Vector2 bottomSpeed;//下层UV速度
	public float alphaStart = 0.5f;//alpha初值
	public float alphaEnd = 0.55f;//alpha终值
	public float alphaChangeDuration = 1f;//alpha由初值变化到终值的时间间隔

	void Awake(){
		// Because this is the shared material, the scrolling and alpha changes reach every
		// renderer that uses it, not just this one.
		material = GetComponent<MeshRenderer>().sharedMaterial;//获取动画材质球
	}

	void Start () {
		Play ();
	}

	public void Play(){
		StartCoroutine(Co_ChangeUVOffset());//启动协同
	}

	IEnumerator Co_ChangeUVOffset()
	{

		/*循环动画*/
		Vector2 top = Vector2.zero;//上层UV偏移
		Vector2 mid = Vector2.zero;//中层UV偏移
		Vector2 bottom = Vector2.zero;//下层UV偏移
		Color color = material.GetColor ("_TintColorTop");//获取颜色（颜色中有alpha通道）
		float alphaChangeTime = 0;//alpha改变时间
		bool back = false;//alpha由初值变化到终值为false，反之为true

		while(material!=null)
		{
			material.SetTextureOffset("_TopTex",top);//设置上层UV偏移
			material.SetTextureOffset("_MidTex",mid);//设置中层UV偏移
			material.SetTextureOffset("_BottomTex",bottom);//设置下层UV偏移
			top+=topSpeed*Time.deltaTime;//上层UV偏移递增
			mid+=midSpeed*Time.deltaTime;//中层UV偏移递增
			bottom+=bottomSpeed*Time.deltaTime;//下层UV偏移递增
			// With the defaults, alphaChangeTime rises from 0 to 1 second, so alpha goes from 0.5
			// to 0.55. Then back flips and the time falls to 0, so alpha returns to 0.5. Lerp
			// clamps any overshoot past either end.
			float alpha = Mathf.Lerp(alphaStart,alphaEnd,alphaChangeTime / alphaChangeDuration);//计算alpha大小
			color.a = alpha;//设置材质颜色new alpha
			material.SetColor("_TintColorTop",color);//设置材质颜色
			if(back)
			{
				alphaChangeTime -= Time.deltaTime;//alpha改变时间递减
				if(alphaChangeTime<=0)
					back = false;//alpha终值变化为初值
			}
			else
			{
				alphaChangeTime += Time.deltaTime;//alpha改变时间递增
				if(alphaChangeTime>=alphaChangeDuration)
					back = true;//alpha初值变化为终值
			}
			yield return 0;
		}
	}

}
