using UnityEngine;

namespace fortress.WorldBoss
{
	/// <summary>
	/// Holds only a paid flag for the replace-bonus confirm dialog.
	/// </summary>
	public class WorldBossConfirmReplaceBuff : MonoBehaviour
	{
		public bool isPaid;
		
		// Use this for initialization
		void Start ()
		{
			
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
