/*
 * Wraps city-level server requests such as sanctuary changes, raising gold, tax changes,
 * happiness, chariot races, abandoning a city and fetching its wilderness, around a seed stored by
 * init. Each request builds a UnityScript array of parameters, sends it through UnityNet and
 * receives the reply via ResultCallback, which adapts an Action<HashObject> to the Boo callable
 * UnityNet expects. Most handlers act only when the reply's "ok" is true, either applying
 * "updateSeed" or passing the result to the caller's successFunc. The singleton is reset on game
 * restart, so init must run again before methods that read the seed.
 */
using System;

[Serializable]
public class CityCastle
{
	[NonSerialized]
	private static CityCastle singleton;
	private HashObject seed;
	public static CityCastle instance()
	{
		if (singleton == null)
		{
			singleton = new CityCastle();
			GameMain.instance().resgisterRestartFunc(new RestartCallback());
		}
		return singleton;
	}

	public virtual void init(HashObject sd)
	{
		this.seed = sd;
	}

	/* 0 - change to secular; 1 - change to shrine; 2 - increase happy; 3 - Starts chariotrace */
	public virtual void sanctuaryChange(int cityId, string sanctype, Boo.Lang.ICallable successFunc)
	{
		//build the a postdata
		UnityScript.Lang.Array paras = new UnityScript.Lang.Array();
		paras.Add(cityId);
		paras.Add(sanctype);
		// Parameters are sent in order: city id, sanctuary type, the city's gold from field "1",
		// the first general id or -1, and field "3" of the first building record or -1.
		int curGold = fortress.Global.INT32(this.seed["citystats"]["city" + cityId]["gold"][fortress.Global.ap + 1].Value);
		UnityScript.Lang.Array generals = General.instance().GetGeneralIDs();
		int openLevelGeneralID = -1;
		if (generals != null && generals.length > 0)
		{
			openLevelGeneralID = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(generals[0]);
		}
		HashObject cityBuilds = this.seed["buildings"]["city" + cityId];
		UnityScript.Lang.Array sb = _Global.GetObjectKeys(cityBuilds);
		int mgLevel = -1;
		if (sb != null && sb.length > 0)
		{
			object key = sb[0];
			if (!(key is string))
				key = Boo.Lang.Runtime.RuntimeServices.Coerce(key, typeof(string));
			mgLevel = fortress.Global.INT32(cityBuilds[(string)key][fortress.Global.ap + 3].Value);
		}
		
		paras.Add(curGold);
		paras.Add(openLevelGeneralID);
		paras.Add(mgLevel);
		// The request is skipped when the seed's "gate" value already equals sanctype as a string,
		// so then neither a call nor a callback happens.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.seed["citystats"]["city" + cityId]["gate"].Value, sanctype + string.Empty))
		{
			// changeSanctuary callback, hands the result to the caller
			Action<HashObject> cb = delegate(HashObject result) {
				successFunc.Call(new object[] { result });
			};
			UnityNet.reqSanctuaryChange(paras, new ResultCallback(cb), null);
		}
	}
	
	public virtual void raiseGoldModal()
	{
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
				if (result["updateSeed"] != null)
					UpdateSeed.instance().update_seed(result["updateSeed"]);
			}
		};
		// Only the current city id is sent; a successful reply may carry "updateSeed", which is
		// merged into the seed.
		UnityScript.Lang.Array args = new UnityScript.Lang.Array();
		args.Add(GameMain.instance().getCurCityId());
		
		UnityNet.reqraiseGoldModal(args, new ResultCallback(cbOK), null);
	}	
	
	public virtual void cityActionAbandon(int tileID, int cityID, int xcoord, int ycoord, Boo.Lang.ICallable successFunc)
	{
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
				successFunc.Call(new object[] { result });
			}
		};
		
		// Parameters go in the order city id, x, y, tile id; successFunc runs only on an ok reply.
		var para = new UnityScript.Lang.Array();
		para.Add(cityID);
		para.Add(xcoord);
		para.Add(ycoord);
		para.Add(tileID);
		UnityNet.reqCityActionAbandon(para, new ResultCallback(cbOK), null);
	}
	
	public virtual void changeTaxModal(int newTaxRate, Boo.Lang.ICallable successFunc)
	{
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
				successFunc.Call(new object[] { result });
			}
		};
		
		// Negative tax rates are ignored without a request or a callback.
		if (newTaxRate >= 0)
		{
			UnityScript.Lang.Array args = new UnityScript.Lang.Array();		
			args.Add(GameMain.instance().getCurCityId());
			args.Add(newTaxRate);
			UnityNet.reqChangeTaxModal(args, new ResultCallback(cbOK), null);
		}
	}
	
	public virtual void increaseHappinessModal()
	{
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
				if (result["updateSeed"] != null)
					UpdateSeed.instance().update_seed(result["updateSeed"]);
			}
		};
		
		UnityScript.Lang.Array args = new UnityScript.Lang.Array();
		args.Add(GameMain.instance().getCurCityId());
		args.Add(2); // sanctuary type 2 -- increase happy index.
		UnityNet.reqIncreaseHappinessModal(args, new ResultCallback(cbOK), null);
	}

	public virtual void chariotRaceModal()
	{
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) {
				if (result["updateSeed"] != null)
					UpdateSeed.instance().update_seed(result["updateSeed"]);
			}
		};
		
		UnityScript.Lang.Array args = new UnityScript.Lang.Array();
		args.Add(GameMain.instance().getCurCityId());
		// Type 3 matches the chariot race value in the comment on sanctuaryChange.
		args.Add(3);
		UnityNet.reqChariotRaceModal(args, new ResultCallback(cbOK), null);
	}
	
	public virtual void getCityWilds(Boo.Lang.ICallable successFunc)
	{
		var cityId = GameMain.instance().getCurCityId();
		UnityScript.Lang.Array args = new UnityScript.Lang.Array();
		args.Add(cityId);
		Action<HashObject> cbOK = delegate(HashObject result) {
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) { 
				if (result["wilderness"] != null) {
					HashObject item = null;
					// The city's wilderness section is rebuilt from the reply, keyed "t" plus tile
					// id, so tile 42 becomes "t42", keeping five fields per tile.
					HashObject wilderness = new HashObject();
					UnityScript.Lang.Array tmp = _Global.GetObjectKeys(result["wilderness"]);
					for (int i = 0; i < tmp.length; i++) {
						object key = tmp[i];
						if (!(key is string))
							key = Boo.Lang.Runtime.RuntimeServices.Coerce(key, typeof(string));
						item = result["wilderness"][(string)key];
						Boo.Lang.Hash fields = new Boo.Lang.Hash();
						fields.Add("tileId", item["tileId"].Value);
						fields.Add("xCoord", item["xCoord"].Value);
						fields.Add("yCoord", item["yCoord"].Value);
						fields.Add("tileLevel", item["tileLevel"].Value);
						fields.Add("tileType", item["tileType"].Value);
						wilderness["t" + item["tileId"].Value] = new HashObject(fields);
					}
					// Replaces the previous entry for this city entirely, so tiles missing from
					// the reply disappear from the seed.
					this.seed["wilderness"]["city" + cityId] = wilderness; 
				} 
				if (successFunc != null) { 
					var tiles = new UnityScript.Lang.Array();
					ConquerItem tile = null;
					HashObject entryItem = null;
					if (result["wilderness"] != null)
					{
						// The caller receives ConquerItems built from the raw reply; tiles the
						// parser rejects are left out, and an empty array is passed when the reply
						// has no wilderness.
						foreach (System.Collections.DictionaryEntry entry in result["wilderness"].Table) {
							entryItem = entry.Value as HashObject;
							tile = new ConquerItem();
							if (tile.parser(entryItem))
								tiles.Push(tile);
						}
					}
					successFunc.Call(new object[] { tiles });
				}
			}
		};
		UnityNet.reqCityWilds(args, new ResultCallback(cbOK), null);
	}
	
	private class RestartCallback : Boo.Lang.ICallable
	{
		public object Call(object[] args)
		{
			singleton = null;
			return null;
		}
	}
	
	/// <summary>
	/// Adapts a typed handler to Boo.Lang.ICallable; the first argument is cast to HashObject,
	/// which gives null if it is another type.
	/// </summary>
	private class ResultCallback : Boo.Lang.ICallable
	{
		private readonly Action<HashObject> handler;
		
		public ResultCallback(Action<HashObject> handler)
		{
			this.handler = handler;
		}
		
		public object Call(object[] args)
		{
			handler(args[0] as HashObject);
			return null;
		}
	}
	
	[Serializable]
	public class ConquerItem {
		public int id;
		public int type;
		public int xCoor;
		public int yCoor;
		public int level;
		/// <summary>
		/// Always set to an empty string by parser.
		/// </summary>
		public string status;
		public string tileName;
		private string tileNameByType(int type) {
			string name = null;
			// Maps tile type codes to localized names; any code not listed leaves the name null.
			switch(type) {
				case 0:
					name = fortress.Data.getArString("Common.Bog");
					break;
				case 10:
					name = fortress.Data.getArString("Common.Grassland");
					break;
				case 11:
					name = fortress.Data.getArString("Common.Lake");
					break;
				case 20:
					name = fortress.Data.getArString("Common.Woods");
					break;
				case 30:
					name = fortress.Data.getArString("Common.Hills");
					break;
				case 40:
					name = fortress.Data.getArString("Common.Mountain");
					break;
				case 50:
					name = fortress.Data.getArString("Common.Plain");
					break;
				default:
					break;
			}
			return name;
		}
		public virtual bool parser(HashObject data) {
			this.type = fortress.Global.INT32(data["tileType"]);
			// Types 201 to 204 are rejected before other fields are read, so such an item keeps
			// only its type and parser returns false.
			if (this.type == 201 || this.type == 202 || this.type == 203 || this.type == 204)
				return false;
			this.id = fortress.Global.INT32(data["tileId"]);
			this.xCoor = fortress.Global.INT32(data["xCoord"]);
			this.yCoor = fortress.Global.INT32(data["yCoord"]);
			this.level = fortress.Global.INT32(data["tileLevel"]);
			this.status = String.Empty;
			this.tileName = tileNameByType(this.type);
			return true;
		}
	}
}
