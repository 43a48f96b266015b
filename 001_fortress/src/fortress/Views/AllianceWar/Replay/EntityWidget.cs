/*
 * Shows an entity's hit points on a slider and animates changes to them: callers set targetHp, and
 * each frame Update moves currentHp toward it at a fixed rate, with every change of currentHp
 * pushed to the slider. InitWithData must run first, because it sets maxHp, which fixes both the
 * rate and the starting target, before currentHp. When the animated value reaches a target of zero
 * or below, an OnCrash event is sent to the attached PlayMaker state machine.
 */
using UnityEngine;
using fortress.Models.AllianceWar.BattleReplay;

namespace fortress.Views.AllianceWar.Replay
{
	public class EntityWidget : MonoBehaviour
	{
		private float _currentHp;
		public float currentHp
		{
			get
			{
				return this._currentHp;
			}
			set
			{
				this._currentHp = value;
				this.RefreshHp();
			}
		}
		
		private int _maxHp;
		
		[SerializeField]
		private UISlider hpSlider;
		
		public float maxHpDropTime = 1f;

		public int targetHp {get;set;}
		
		public EntityInfoData infoData {get;private set;}
		
		public IEntityWidgetLogListener logListener {get;set;}
				
		/// <summary>
		/// Replaced whenever maxHp is set, so this starting value only applies before InitWithData.
		/// </summary>
		private float hpDropSpeed = 10;
		
		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public string id
		{
			get
			{
				return this.infoData == null ? null : this.infoData.id;
			}
			
		}
				
		/// <summary>
		/// max Hp of this entity
		/// </summary>
		/// <value>The max hp.</value>
		public int maxHp {
			get {
				return this._maxHp;
			}
			private set {
				this._maxHp = value;
				this.targetHp = value;
				// The rate empties a full bar in maxHpDropTime seconds: maxHp 500 with the default
				// 1 second gives 500 per second; times at or below 0.001 fall back to 1 second.
				this.hpDropSpeed = value / (this.maxHpDropTime > 0.001f ? this.maxHpDropTime : 1f);
			}
		}
		
		/// <summary>
		/// Inits the with data such as HP, Name
		/// </summary>
		/// <param name="data">Data.</param>
		public virtual void InitWithData(EntityInfoData data)
		{
			this.infoData = data;
			// maxHp is set before currentHp so that RefreshHp divides by the new maximum and not
			// by the initial 0.
			this.maxHp = data.hp;
			this.currentHp = data.hp;
		}
		
		/// <summary>
		/// Refreshes the hp slider
		/// </summary>
		private void RefreshHp()
		{
			if(this.hpSlider != null)
			{
				this.hpSlider.value = this.currentHp / this.maxHp;
			}

		}
		
		protected virtual void Update ()
		{
			if (this.currentHp != this.targetHp)
			{
				var dis = this.targetHp - this.currentHp;
				var absDis = Mathf.Abs (dis);
				// Example at 500 per second with 0.02 s frames, going from 100 to 80: the step is
				// -10, giving 90 and then 80; there the remaining distance of 10 is no larger than
				// the step, so the value snaps to the target.
				var tempDrop = ((dis < 0) ? -this.hpDropSpeed : this.hpDropSpeed) * Time.deltaTime;
				
				this.currentHp += tempDrop;
				
				// absDis is measured before the step, so this check also stops the value from
				// overshooting the target; a raised target animates upward the same way.
				if (absDis <= Mathf.Abs (tempDrop))
				{
					this.currentHp = this.targetHp;
					if (this.targetHp <= 0)
					{
						var fsm = this.GetComponent<PlayMakerFSM>();
						
						if(fsm != null)
						{
							fsm.SendEvent("OnCrash");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Notifies the listener crash.
		/// </summary>
		public void NotifyLogListenerCrash()
		{
			if(this.logListener != null)
			{
				this.logListener.NotifyCrash(this);
			}
		}


	}
}
