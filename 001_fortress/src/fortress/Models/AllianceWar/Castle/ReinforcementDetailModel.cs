/*
 * Fixed-value IReinforcementDetailModel. The user id, march status, march type and tile type are
 * constants, whatever argument is passed. Initialize sets the initialized flag and synchronously
 * parses a built-in JSON march list, then passes the resulting HashObject to every handler
 * registered through RegisterOnInitOK. Because the callback fires inside Initialize, handlers have
 * to be registered before calling it. Failure handlers can be registered but are never invoked
 * here.
 */
using System;
using fortress.Models.CommonData;

namespace fortress.Models.AllianceWar.Castle
{
	public class ReinforcementDetailModel : UnityEngine.MonoBehaviour,IReinforcementDetailModel
    {
        /// <summary>
        /// JSON response with an ok flag and a data array holding two march records, each with
        /// troop counts keyed by troop id.
        /// </summary>
        private static readonly string MARCH_RESULT = "{\"ok\":true,\"data\":[{\"marchId\":\"2360\",\"playerId\":\"120\",\"playerName\":\"TestPlayer\",\"x\":\"117\",\"y\":\"46\",\"race\":\"1\",\"marchStatus\":\"2\",\"marchType\":\"15\",\"kname\":\"5\",\"kstar\":0,\"klv\":\"32\",\"cityOrder\":\"1\",\"troops\":{\"10\":\"5000\"}},{\"marchId\":\"2360\",\"playerId\":\"1520\",\"playerName\":\"TestPlayer\",\"x\":\"117\",\"y\":\"46\",\"race\":\"1\",\"marchStatus\":\"2\",\"marchType\":\"15\",\"kname\":\"5\",\"kstar\":0,\"klv\":\"32\",\"cityOrder\":\"1\",\"troops\":{\"10\":\"5000\"}}]}";
        protected bool initialized {get;private set;}
        /// <summary>
        /// These start as empty lambdas, so Invoke works even with no handlers registered.
        /// </summary>
        private System.Action<HashObject> onInitOK = (HashObject a) => {};
        private System.Action onInitFailed = () => {};
        public virtual int GetUserId()
        {
            return 1520;
        }
        public virtual string GetMarchStatus(int status)
        {
            return "DEFENDING";
        }
        public virtual string GetMarchType(int type)
        {
            return "REINFORCE";
        }
        public int GetTileType(int tileId)
        {
            return 70;
        }
		public virtual void Initialize()
        {
            this.initialized = true;
            // The parse result goes straight to the handlers, with no check of the ok field.
            this.OnInitOK(JSONParse.Instance().Parse(MARCH_RESULT));
        }
        
		
		public void RegisterOnInitOK(System.Action<HashObject> act,bool register){if(register){onInitOK += act;}else{onInitOK -= act;}}
        public void RegisterOnInitFailed(System.Action act,bool register){if(register){onInitFailed += act;}else{onInitFailed -= act;}}
        protected void OnInitOK(HashObject result){onInitOK.Invoke(result);}
	}
}
