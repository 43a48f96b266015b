/*
 * Static loaders for lake-town prefabs: buildings, ground slots and slot locks. While enableOTA is
 * true, prefabs come from the lake-town asset bundle through OTAManager; otherwise they come from
 * Resources under Prefabs/LakeTown. A building falls back to a default prefab when its own is
 * missing. Callers receive prefabs, not instances.
 */
using System;
using UnityEngine;
using fortress;
using OTA;
//武遼城手動擺獵場建築類

public static class LakeTownBuildingHelper{

	static String SPRITE_LOCATION 		= "Prefabs/LakeTown";
	static String DEFAULT_BUILDING 		= "laketown_building_default";
	static String SLOT_LOCK 			= "laketown_slot_lock";

	private static bool enableOTA = true; //if otf all file not download, switch off
    public static GameObject LoadBuilding( int buildingTypeId, int level ){
		// The prefab name combines the type id with the image index for the level, e.g. type 5
		// with index "2" gives laketown_building_5_2.
		string buildImg 	= GDS_Building.instance().getLakeTownBuildingImgIndex( buildingTypeId, level);
		string prefabName 	= string.Format( "laketown_building_{0}_{1}", buildingTypeId, buildImg);

		GameObject goBuilding = null;

		if( enableOTA ){
			goBuilding = LoadPrefabFromAssetBundle( prefabName);
			if( goBuilding == null)
				goBuilding = LoadPrefabFromAssetBundle( DEFAULT_BUILDING);
		}else{
			string pathName		= SPRITE_LOCATION +"/" + prefabName;
		    goBuilding 			= Resources.Load( pathName, typeof(GameObject)) as GameObject;

	        Debug.Log("building path:" + pathName );
	        if( goBuilding == null ) {
	   			goBuilding 		= (GameObject)Resources.Load( SPRITE_LOCATION +"/" + DEFAULT_BUILDING);
	    	}
		}


        return goBuilding;
    }

    
    public static GameObject LoadGroundSlot(int slotId){

        LakeTownConstant.SlotType loadSlotType 	= GetSlotType(slotId);
        String slotName = null;

        // Each slot type maps to one fixed prefab name.
        switch( loadSlotType){
	        case LakeTownConstant.SlotType.REGULAR:	
	        	slotName 		= "laketown_city_slot";
	        	break;
	        case LakeTownConstant.SlotType.FIELD:	
	        	slotName 		= "laketown_field_slot";
	        	break;
	        case LakeTownConstant.SlotType.WATER:	
	        	slotName 		= "laketown_water_slot";
	        	break;

        }

        GameObject goSlot = null;

		if( enableOTA ){
			goSlot = LoadPrefabFromAssetBundle( slotName);
		}else{
			goSlot = Resources.Load( SPRITE_LOCATION +"/" + slotName, typeof(GameObject)) as GameObject;
		}


	return goSlot;
    }

    public static GameObject LoadLock(){

		GameObject goLock = LoadPrefabFromAssetBundle( SLOT_LOCK);

		return goLock;
    }

    public static LakeTownConstant.SlotType GetSlotType( int slotId ){

        // Ids 100–200 are field slots and 201 or above water slots; anything below 100, negatives
        // included, is regular. For example, 150 is FIELD and 201 is WATER.
        if (slotId >= 100 && slotId < 201)
			return LakeTownConstant.SlotType.FIELD;
		else if (slotId >= 201)
			return LakeTownConstant.SlotType.WATER;
		else
        	return LakeTownConstant.SlotType.REGULAR;
    }

    public static GameObject LoadPrefabFromAssetBundle( String name){

		AssetBundle curBundle = OTAManager.Instance().GetAssetBundle( LakeTownConstant.AB_NAME, true);

		GameObject prefab 	= null;
		// Returns null when the bundle is unavailable or holds no GameObject with that name.
		if( curBundle != null)
			prefab 			= curBundle.Load( name, typeof(GameObject)) as GameObject;

		return prefab;
    }


}
