/*
 * Loads GameObject assets from Resources or from an asset bundle through a lazily created
 * singleton. Without a bundle name, it loads defultPath plus modelName, or modelName alone, from
 * Resources. With a bundle name, it asks OTAManager for that bundle and falls back to the same
 * Resources path when none is returned.
 */
using UnityEngine;
using fortress;
namespace fortress
{
	public class ModelLoaderMgr
	{
		private static ModelLoaderMgr _instance;
		public static ModelLoaderMgr Instance()
		{
			if(_instance == null)
			{
				_instance = new ModelLoaderMgr();
			}
			return _instance;
		}

		public GameObject LoadModel(string modelName)
		{
			return LoadModel(modelName,null);
		}
		
		public GameObject LoadModel(string modelName,string bundleName)
		{
			return LoadModel(modelName, bundleName, null,null);
		}

		public GameObject LoadModel(string modelName,string bundleName,string defultPath,IMsgHandler handle)
		{
			GameObject resultObj = null;
			string modelPath = modelName;
			if(bundleName == null)
			{
				if(defultPath!=null)
				{
					modelPath = defultPath+modelName;
				}
				// Resources.Load gives null for a missing asset, so the caller receives null. An
				// asset that is not a GameObject makes the cast throw.
				resultObj = (GameObject)Resources.Load(modelPath);
			}
			else
			{
				AssetBundle curba = OTA.OTAManager.Instance().GetAssetBundleWithHandle(bundleName,handle);
				if(curba == null)
				{
					if(defultPath!=null)
					{
						modelPath = defultPath+modelName;
					}
					resultObj = (GameObject)Resources.Load(modelPath);
				}
				else
				{
					// The bundle is searched by the bare modelName. defultPath is only used for
					// Resources paths.
					resultObj = (GameObject)curba.Load(modelName, typeof(GameObject));
				}
			}
			return resultObj;
		}

	}
}
