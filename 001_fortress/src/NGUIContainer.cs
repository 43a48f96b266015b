/*
 * Wraps a cloned NGUI prefab as a UIObject. Init instantiates the prefab, takes the first camera
 * found among its children, sets that camera's aspect, and hides the clone. While the container is
 * visible and painted, Draw renders that camera by hand. SetVisible keeps the clone's active state
 * in step with the base visibility. UnloadObject destroys the clone, which also makes initialized
 * false again.
 */
using UnityEngine;

[System.Serializable]
public class NGUIContainer : UIObject
{
	[SerializeField]
	protected GameObject nguiPrefab ;
	protected GameObject clonedObject ;
	protected Camera clonedCamera ;
	
	/// 初始化完毕
	public bool initialized
	{
		get
		{
			// Becomes true once Init clones the prefab, and false again after UnloadObject clears
			// the clone.
			return clonedObject != null ;
		}
	}


	public override int Draw()
	{
		base.Draw() ;

		if ( !visible || !IsPaint() ){
			return -1 ;
		}
		
		// NGUIオブジェクト描画
		if( clonedCamera ) {
			// The camera is on only for this manual Render call, so it does not also render by
			// itself each frame.
			clonedCamera.enabled = true ;
			clonedCamera.Render() ;
			clonedCamera.enabled = false ;
		}
		return -1 ;
	}
	
	
	public virtual void Init()
	{
		if( nguiPrefab != null ) {
			// NGUIオブジェクト生成
			clonedObject = GameObject.Instantiate(nguiPrefab) as GameObject ;
			
			if( clonedObject != null ) {
				// NGUIカメラ取得
				clonedCamera = clonedObject.GetComponentInChildren(typeof(Camera)) as Camera ;
				
				// NGUIカメラ設定
				if( clonedCamera != null ) {
					// Both sides are cast to float so the integer screen size does not truncate
					// the ratio.
					clonedCamera.aspect = (float)UIConstants.SCREEN_WIDTH / (float)UIConstants.SCREEN_HEIGHT ;
				}
				
				// コンテナ非アクティブ化
				SetVisible( false ) ;
			}
		}
	}
	
	
	public virtual void UnloadObject()
	{
		GameObject.Destroy(clonedObject) ;
		clonedObject = null ;
	}

	public override void SetVisible( bool enable )
	{
		base.SetVisible(enable);
		if(clonedObject != null) {
			clonedObject.SetActive(enable);
		}
	}
	
	
	public virtual void OnClear()
	{
		UnloadObject();
	}
	
	
	static void UnloadTextures( Component[] componentsInChildren ) {
		foreach( UIWidget container in componentsInChildren ) {
			var type = container.GetType() ;
			if( type == typeof(UISprite) || type == typeof(UITexture) ) {
				if( container != null && container.mainTexture != null ) {
					Resources.UnloadAsset( container.mainTexture ) ;
					Resources.UnloadAsset(container.material);
				}
			}
		}
	}
}
