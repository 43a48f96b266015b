/*
 * Tints the scene to match a day/night cycle derived from the Unix clock, where the first half of
 * each period is day and the second half is night. Each frame, Update calls UpdateBrightness to
 * fade a 0–1 brightness toward the current phase, then passes it to every ColorAlterableObject in
 * cachedList. Each of those objects writes a color blended between its source and destination
 * colors into its cached materials' _TintColor. Building objects from the level controller are
 * added through callbacks. OnDisable puts every material back to its brightness-1 color.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace fortress.Map
{
	public class MapDayNightAlternation : MonoBehaviour
	{
		#region Inspector fields
		[SerializeField]
		private float brightness = 1f;

		[SerializeField]
		private int periodSeconds = 9000; //150 minute, a day

		[SerializeField]
		private int transitionDurationSeconds = 10;  //10 seconds for transition of day to night

		[SerializeField]
		private float brightnessThreshold = 0.1f;
		#endregion

		#region LTMap, Building, Effects ..., Collection of ColorAlterableObject
		[SerializeField]
		ColorAlterableLTMap map;

		[SerializeField]
		ColorAlterableLTMap building;

		[SerializeField]
		ColorAlterableParticle[] effects;
		
		[SerializeField]
		ColorAlterableRenderer[] renderers;
		
		[SerializeField]
		bool alwaysUpdateForEditor;

		private List<ColorAlterableObject> cachedList = new List<ColorAlterableObject>();
		#endregion

		/// <summary>
		/// Brightness most recently written to the materials; Update compares against it to skip
		/// redundant writes.
		/// </summary>
		private float lastUpdatedBrightness;

		private bool daytime;
		/// <summary>
		/// Seconds left in the current fade; while it is positive, UpdateBrightness only moves
		/// brightness and does not check the clock.
		/// </summary>
		private float countDown;
		private bool forceUpdate = true;

		/// <summary>
		/// Stores the last phase so that Start can begin at full day or full night with no fade.
		/// </summary>
		private static string DAY_NIGHT_PREF_KEY = "DAY_NIGHT_PREF_KEY";
		#region Initialize, Cleanup Event
		private void Awake()
		{
			enabled = DayNightSwitch.IsEnabled;
			
			alwaysUpdateForEditor = false;
			
			// List order is map, building, then effects, then renderers, and later passes visit
			// them in this order.
			cachedList.Add( map );
			cachedList.Add( building );
			foreach( ColorAlterableObject coa in effects )
			{
				cachedList.Add( coa );
			}
			foreach( ColorAlterableObject coa in renderers )
			{
				cachedList.Add( coa );
			}
		}

		private void OnDisable()
		{
			foreach( ColorAlterableObject coa in cachedList )
			{
				// LerpColor(1) writes each destColor, the same tint used at full daytime
				// brightness. Reset then clears the caches so the next OnEnable loads them again.
				coa.LerpColor( 1f );
				coa.Reset();
			}

			IBuildingController ibc = SingletonCS< LevelControllerManager >.Instance.currentLevelController as IBuildingController;
			if( ibc != null )
			{
				ibc.UnregisterOnAllSlotsInitialized( OnBuildingSlotInitialized );
			}
			
			// Matches the restored tint, so the comparisons in Update measure change from the day
			// look.
			lastUpdatedBrightness = 1f;
		}

		private void OnEnable()
		{
			foreach( ColorAlterableObject coa in cachedList )
			{
				// Init runs Initialize only once per Reset; objects with cacheWhenStart load their
				// materials here.
				coa.Init();
			}
			
			LTMap ltMap = GetComponent<LTMap>();
			if( ltMap != null )
			{
				// Reset cleared the map's materials, so they are collected again from this
				// object's root each time it is enabled.
				map.AddGameObject( ltMap.gameObject );
			}
			
			IBuildingController ibc = SingletonCS<LevelControllerManager>.Instance.currentLevelController as IBuildingController;
			if( ibc != null )
			{
				ibc.RegisterOnAllSlotsInitialized( OnBuildingSlotInitialized );
			}
		}
		
		private void Start()
		{
			IBuildingController ibc = SingletonCS<LevelControllerManager>.Instance.currentLevelController as IBuildingController;
			if( ibc != null )
			{
				ibc.RegisterOnBuildingModified( OnBuildingModified );
			}

			// A missing key defaults to 1, so a first run starts in daytime.
			this.daytime = PlayerPrefs.GetInt( DAY_NIGHT_PREF_KEY, 1 ) == 1 ? true : false;
			this.brightness = daytime ? 1.0f: 0.0f;
			
			// forceUpdate is still true, so this call writes the starting tint before the first
			// frame.
			Update();
		}

		void OnBuildingSlotInitialized( GameObject obj )
		{
			building.AddGameObject( obj );
			forceUpdate = true;
		}
		#endregion

		void UpdateBrightness()
		{
			if( countDown > 0 )
			{					
				countDown -= Time.deltaTime;

				float _sourceFactor = daytime ? 1.0f : 0.0f;
				float _destFactor = daytime ? 0.0f : 1.0f;

				// Day adds and night subtracts dt/transitionDurationSeconds, so the full 0–1 range
				// takes transitionDurationSeconds. With 10 s and dt 0.1, each step is 0.01.
				brightness += (_sourceFactor - _destFactor) * Time.deltaTime / transitionDurationSeconds;
				brightness = Mathf.Clamp( brightness, 0.0f, 1.0f );

				return;
			}

			// Example with periodSeconds 9000: a phase of 3000 is below 4500, so it is day; a
			// phase of 6000 is night.
			long _current = GameMainCS.unixtime() % periodSeconds;			
			bool _daytime = ( _current < (periodSeconds >> 1) );
			if( _daytime != daytime )
			{
				daytime = _daytime;
				countDown = transitionDurationSeconds;

				PlayerPrefs.SetInt( DAY_NIGHT_PREF_KEY, daytime ? 1 : 0);
			}
		}
		
		#region ColorAlterable classes

		abstract internal class ColorAlterableObject
		{
            [SerializeField]
			protected Color sourceColor;
			[SerializeField]
			protected Color destColor;

			[SerializeField]
			protected bool cacheWhenStart;

			[SerializeField]
			private int cachedSizeForInspector;

			protected bool bInitialized;
			/// <summary>
			/// A set, so a material shared by several sprites or renderers is tinted once per pass.
			/// </summary>
			protected HashSet< Material > cachedMaterials = new HashSet< Material >();
			
			/// <summary>
			/// Marks the object uninitialized and drops every cached material, so Init will run
			/// Initialize again.
			/// </summary>
			public void Reset()
			{
				bInitialized = false;
				cachedMaterials.Clear();
			}
			
			public void Init()
			{
				if( !bInitialized )
				{
					Initialize();
					bInitialized = true;
				}
			}
			
			protected virtual void Initialize()
			{
				if( bInitialized )
					return;
				
				if( cacheWhenStart )
				{
					ReloadAllMaterials();
				}
			}

			public virtual void OnDestroy()
			{
				cachedMaterials.Clear();
			}
			
			abstract protected void ReloadAllMaterials();
			
			/// <summary>
			/// With cacheWhenStart false, materials are gathered again on every call, which picks
			/// up objects that changed since the last pass.
			/// </summary>
			public virtual void LerpColor( float lerp )
			{
				if( !cacheWhenStart )
				{
					ReloadAllMaterials();
				}
				
				cachedSizeForInspector = cachedMaterials.Count;
				foreach( var mat in cachedMaterials )
				{
					ApplyColorToMaterial( mat, lerp );
				}
			}
			
			protected virtual void ApplyColorToMaterial( Material mat, float lerp )
			{
				mat.SetColor("_TintColor", Color.Lerp( sourceColor, destColor, lerp ) );
			}
		}

		[Serializable]
		internal class ColorAlterableLTMap : ColorAlterableObject
		{
			public void AddGameObject( GameObject obj )
			{
				// Works from the root of the given object, so materials are gathered from the
				// whole hierarchy, including inactive children.
				obj = obj.transform.root.gameObject;
				LTMap[] ltMaps = obj.GetComponentsInChildren<LTMap>( true );
				foreach( LTMap ltMap in ltMaps )
				{
					foreach( tk2dSpriteCollectionData tk2dSprite in ltMap.SpriteCollectionInstList )
					{
						foreach( Material mat in tk2dSprite.materialInsts )
						{
							cachedMaterials.Add( mat );
						}
					}				
				}
				
				tk2dSprite[] tk2dSprites = obj.GetComponentsInChildren<tk2dSprite>( true );
				foreach( tk2dSprite tk2d in tk2dSprites )
				{
					if( tk2d.Collection != null )
					{
						foreach( Material mat in tk2d.Collection.materialInsts )
						{
							cachedMaterials.Add( mat );
						}
					}
				}
			}
			
			/// <summary>
			/// Does nothing, so this object only holds materials added through AddGameObject.
			/// </summary>
			protected override void ReloadAllMaterials(){ }			
		}
		
		[Serializable]
		internal class ColorAlterableRenderer : ColorAlterableObject
		{
			[SerializeField]
			bool onlyApplyAlpha;

			[SerializeField]
			protected GameObject[] objects;


			[SerializeField]
			float brightnessOffset;
			[SerializeField]
			bool deactiveWhenTransparent;
			[SerializeField]
			float deactiveAlphaThreshold = 0.01f;
			bool gameObjectsDeactivated;
			GameObject[] particleRoots;

			protected override void ReloadAllMaterials()
			{
				foreach( var go in objects )
				{
					if( go == null )
						continue;

					Renderer[] renderers = go.GetComponentsInChildren<Renderer>( true );
					foreach( var renderer in renderers )
					{
						// Collects sharedMaterials, the material assets the renderers use.
						foreach( Material mat in renderer.renderer.sharedMaterials )
						{
							cachedMaterials.Add( mat );
						}
					}
				}
			}
			
			protected override void ApplyColorToMaterial( Material mat, float lerp )
			{
				// The offset is applied after LerpColor's clamp. The Color.Lerp and Mathf.Lerp
				// calls below clamp t again, so results stay at the endpoints.
				lerp += brightnessOffset;
				Color color = Color.white;
				// Materials without _TintColor are left untouched.
				if( !mat.HasProperty("_TintColor") )
					return;				
				
				if( onlyApplyAlpha )
				{
					Color origincolor = mat.GetColor("_TintColor");
					// Keeps the material's own RGB and changes only its alpha.
					color = new Color( origincolor.r, origincolor.g, origincolor.b, Mathf.Lerp( sourceColor.a, destColor.a, lerp ) );
				}
				else
				{
					color = Color.Lerp( sourceColor, destColor, lerp);
				}
				
				mat.SetColor("_TintColor", color );
			}
			
			
			public override void LerpColor( float lerp )
			{
				lerp = Mathf.Clamp( lerp, 0, 1 );
				base.LerpColor( lerp );

				if( deactiveWhenTransparent )
				{
					// Example with source alpha 0, dest alpha 1, offset 0 and threshold 0.01: lerp
					// 0.005 gives alpha 0.005 and deactivates the objects, and lerp 0.1
					// reactivates them. An alpha exactly at the threshold leaves the state
					// unchanged.
					float alpha =Mathf.Lerp( sourceColor.a, destColor.a, lerp + brightnessOffset );
					if( alpha < deactiveAlphaThreshold && !gameObjectsDeactivated)
					{
						gameObjectsDeactivated = true;
						foreach( var go in objects )
						{
							if( go == null )
								continue;

							go.SetActive( false );
						}
					}
					else if( alpha > deactiveAlphaThreshold && gameObjectsDeactivated )
					{
						gameObjectsDeactivated = false;
						foreach( var go in objects )
						{
							if( go == null )
								continue;
							
							go.SetActive( true );
						}						
					}
				}
			}
		}
		
		[Serializable]
		internal class ColorAlterableParticle : ColorAlterableRenderer
		{
			/// <summary>
			/// Same as the base pass, but only materials on ParticleSystem renderers are collected;
			/// the alpha and deactivation handling is inherited.
			/// </summary>
			protected override void ReloadAllMaterials()
			{
				foreach( var go in objects )
				{
					if( go == null )
						continue;

					ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>( true );
					foreach( var particle in particles )
					{
						foreach( Material mat in particle.renderer.sharedMaterials )
						{
							cachedMaterials.Add( mat );
						}
					}
				}
			}
		}
		#endregion	

		void OnBuildingModified( GameObject go )
		{
			building.AddGameObject( go );
			// Makes the next Update write the current tint, so the new building matches the scene
			// right away.
			forceUpdate = true;
		}
		
		void Update()
		{
			UpdateBrightness();
			
			// Materials are only rewritten when brightness has drifted past the threshold since
			// the last write, has reached an end value (0 or 1) not yet written, or on a forced or
			// editor refresh. With 0.1, a fade writes about ten times rather than every frame.
			if( Mathf.Abs( brightness - lastUpdatedBrightness ) > brightnessThreshold || ( ( brightness == 0f || brightness == 1f ) && brightness != lastUpdatedBrightness ) || forceUpdate || alwaysUpdateForEditor )
			{
				foreach( ColorAlterableObject coa in cachedList )
				{
					coa.LerpColor( brightness );
				}
				lastUpdatedBrightness = brightness ;
				forceUpdate = false;
			}
		}

		private void OnDestroy()
		{			
			// Both callbacks are dropped here because OnDisable only removes the slot callback and
			// OnBuildingModified was registered in Start.
			IBuildingController ibc = SingletonCS<LevelControllerManager>.Instance.currentLevelController as IBuildingController;
			if( ibc != null )
			{
				ibc.UnregisterOnBuildingModified( OnBuildingModified );
				ibc.UnregisterOnAllSlotsInitialized( OnBuildingSlotInitialized );
			}

			// Clears every cached material set; no tint is restored at this point.
			map.OnDestroy();
			building.OnDestroy();
			foreach( var coa in effects )
			{
				coa.OnDestroy();
			}
			foreach( var coa in renderers )
			{
				coa.OnDestroy();
			}
		}
	}
}
