/*
 * Drives a two-race selection screen where a race panel slides left or right, either by tween or
 * by a one-finger drag. ChooseRaceBehaviour holds the scene parts, the drag math and the chosen
 * race. The FSM action classes below call it from each state, and on entry they rebind its click
 * and tween-complete callbacks. A drag is recorded by InitTouchData, followed each frame by
 * UpdateTouchData, then resolved on release by MoveToType into a Dwarf, Wizard or return event.
 * The confirm button reports the current choice through the static ChooseRaceAction.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Script.Common;
namespace Assets.Script.fortress.Views.ChooseRace
{
	using Utility = Assets.Script.Common.Utility;
	public class ChooseRaceBehaviour : Singleton<ChooseRaceBehaviour>
	{
		/// <summary>
		/// UnKnown is the value of _chooseRaceType until MoveToDwarfArea or MoveToWizardArea runs.
		/// </summary>
		public enum RaceType
		{
			UnKnown = 0,
			Dwarf = 1,
			Wizard = 2
		}

		/// <summary>
		/// Static, so listeners can subscribe before the screen exists; the confirm button invokes
		/// it with the race chosen at that moment.
		/// </summary>
		public static System.Action<ChooseRaceBehaviour.RaceType> ChooseRaceAction;

		/// <summary>
		/// Per-state callbacks, replaced by each ChooseRaceBaseAction on entry so only the active
		/// state receives clicks and tween completion.
		/// </summary>
		public System.Action SelectDwarfAction;
		public System.Action SelectWizardAction;
		public System.Action MoveCompleteAction;

		[SerializeField]
		protected RoleActiveRelatedParts DwarfParts;
		[SerializeField]
		protected RoleActiveRelatedParts WizardParts;

		[SerializeField]
		protected UIEventListener DwarfBoxColliderListener;
		[SerializeField]
		protected UIEventListener WizardBoxColliderListener;

		[SerializeField]
		protected UIButton ConfirmButton;
		[SerializeField]
		protected GameObject RaceAreaGameObject;

		/// <summary>
		/// Local x the panel slides to: negative for the dwarf side, positive for the wizard side.
		/// </summary>
		[SerializeField]
		protected float MoveDistance;
		[SerializeField]
		protected float MoveAreaTime = 0.5f;

		/// <summary>
		/// Screen pixels a drag must exceed before it can change the choice.
		/// </summary>
		[SerializeField]
		protected float MinValideMoveX = 10f;
		[SerializeField]
		protected Color EdgeGrayColor;
		[SerializeField]
		protected Color EdgeWhiteColor;

		[SerializeField]
		protected GameObject ConfirmButtonRelatedGameObject;
		[SerializeField]
		protected GameObject ChooseFactionMessage;
		[SerializeField]
		protected GameObject ChooseFactionElves;
		[SerializeField]
		protected GameObject ChooseFactionDwarves;
		[SerializeField]
		protected Camera Camera;

		/// <summary>
		/// Assets released with Resources.UnloadAsset when this object is destroyed.
		/// </summary>
		public List<Object> UnloadObjectsWhenDestroy;

		private float _startX;
		private float _currentX;
		/// <summary>
		/// World units per screen pixel, set in Awake from the camera.
		/// </summary>
		private float _moveRate;
		private float _startTransformX;
		private ChooseRaceBehaviour.RaceType _chooseRaceType;

		public void MoveToDwarfArea()
		{
			// Shows the dwarf highlights and message and hides the wizard ones, given to
			// ActiveGameObjects as alternating object and flag.
			MoveToArea(-MoveDistance, true);
			this._chooseRaceType = ChooseRaceBehaviour.RaceType.Dwarf;
			SetRolePartsActive(DwarfParts, true);
			SetRolePartsActive(WizardParts, false);
			Utility.ActiveGameObjects(new object[] { ChooseFactionMessage, false, ChooseFactionElves, false, ChooseFactionDwarves, true });
		}

		public void MoveToWizardArea()
		{
			MoveToArea(MoveDistance, true);
			this._chooseRaceType = ChooseRaceBehaviour.RaceType.Wizard;
			SetRolePartsActive(DwarfParts, false);
			SetRolePartsActive(WizardParts, true);
			Utility.ActiveGameObjects(new object[] { ChooseFactionMessage, false, ChooseFactionElves, true, ChooseFactionDwarves, false });
		}

		public void MoveToCenterPosition()
		{
			// Only recentres the panel; the chosen race, highlights and confirm button stay as
			// they were.
			MoveToArea(0, false);
		}

		/// <summary>
		/// Must run before UpdateTouchData and MoveToType, as both measure from the pointer x and
		/// panel x stored here.
		/// </summary>
		public void InitTouchData()
		{
			this._startX = Input.mousePosition.x;
			this._currentX = this._startX;
			this._startTransformX = RaceAreaGameObject.transform.position.x;
		}

		public void UpdateTouchData()
		{
			this._currentX = Input.mousePosition.x;
			// Pointer travel in pixels times _moveRate gives world units. Example: size 5 on a
			// 1000 px high camera gives 0.01, so a 200 px drag moves the panel 2 units from where
			// it started.
			var moveX = (this._currentX - this._startX) * _moveRate + _startTransformX;
			Utility.SetPosition(RaceAreaGameObject.transform, "x", false, moveX);
		}

		public ChooseRaceBehaviour.RaceType MoveToType()
		{
			// A drag to the right (positive) picks Wizard, to the left Dwarf. Example with
			// MinValideMoveX 10: a 6 px move keeps the current choice, a -40 px move gives Dwarf.
			var diffX = this._currentX - this._startX;

			if (Mathf.Abs(diffX) < MinValideMoveX)
			{
				// Gives UnKnown here only if no race has been chosen yet.
				return this._chooseRaceType;
			}
			return diffX > 0f ? ChooseRaceBehaviour.RaceType.Wizard : ChooseRaceBehaviour.RaceType.Dwarf;
		}

		public void StopMoveToArea()
		{
			iTween.Stop(RaceAreaGameObject);
		}

		protected override void Awake()
		{
			base.Awake();

			DwarfBoxColliderListener.onClick += (GameObject go) => {
				if (this.SelectDwarfAction != null)
				{
					this.SelectDwarfAction();
				}
			};

			WizardBoxColliderListener.onClick += (GameObject go) => {
				if (this.SelectWizardAction != null)
				{
					this.SelectWizardAction();
				}
			};

			ConfirmButton.onClick = new List<EventDelegate>() { new EventDelegate(() =>
			{
				if (ChooseRaceAction != null)
				{
					ChooseRaceAction(this._chooseRaceType);
				}
			})};

			// An orthographic camera spans twice orthographicSize world units over its pixel
			// height, so this ratio converts pixels to world units.
			this._moveRate = (this.Camera.orthographicSize * 2) / this.Camera.pixelHeight;
		}

		/// <summary>
		/// Reached by name through iTween's oncomplete message, so renaming it silently drops the
		/// completion callback.
		/// </summary>
		protected void MoveComplete()
		{
			if (this.MoveCompleteAction != null)
			{
				MoveCompleteAction();
			}
		}

		private void MoveToArea(float moveDistance, bool showConfirmButton)
		{
			// Tweens the local x over MoveAreaTime and calls MoveComplete on this object when
			// done.
			iTween.MoveTo(this.RaceAreaGameObject, iTween.Hash(
				"x", moveDistance,
				"islocal", true,
				"time", this.MoveAreaTime,
				"oncomplete", "MoveComplete",
				"oncompletetarget", this.gameObject));

			if (showConfirmButton)
			{
				this.ConfirmButtonRelatedGameObject.SetActive(true);
			}
		}

		protected void OnDestroy()
		{
			foreach (var item in UnloadObjectsWhenDestroy)
			{
				Resources.UnloadAsset(item);
			}
			UnloadObjectsWhenDestroy = null;
		}

		private void SetRolePartsActive(RoleActiveRelatedParts roleActiveRelatedParts, bool isActive)
		{
			roleActiveRelatedParts.RoleAnimation.enabled = isActive;
			Utility.ActiveGameObjects(new object[] {
				roleActiveRelatedParts.FrameGameObject, isActive,
				roleActiveRelatedParts.ParticleGameObject, isActive,
				roleActiveRelatedParts.ArrowHighlightGameObject, isActive
			});
			// Active parts get white paper edges, inactive ones gray.
			foreach (var paperEdge in roleActiveRelatedParts.PaperEdges)
			{
				paperEdge.color = isActive ? EdgeWhiteColor : EdgeGrayColor;
			}
		}

	}

	/// <summary>
	/// Base for the screen's FSM states; Behaviour and Fsm come from FsmBaseAction.
	/// </summary>
	public class ChooseRaceBaseAction : Assets.Script.Common.FsmBaseAction<ChooseRaceBehaviour>
	{
		public override void OnEnter()
		{
			base.OnEnter();
			// Rebinding on every entry points the behaviour's callbacks at the state now active.
			Behaviour.MoveCompleteAction = MoveCompleteAction;
			Behaviour.SelectDwarfAction = SelectDwarfAction;
			Behaviour.SelectWizardAction = SelectWizardAction;
		}

		virtual protected void MoveCompleteAction()
		{
			Fsm.Event("Complete");
		}

		private void SelectDwarfAction()
		{
			Fsm.Event("Dwarf");
		}

		private void SelectWizardAction()
		{
			Fsm.Event("Wizard");
		}
	}

	#region Action

	/// <summary>
	/// Resting states after a race is chosen; like idle they wait for a press to start a drag.
	/// </summary>
	public class ChooseRaceWizardAction : ChooseRaceIdleAction
	{
	}

	public class ChooseRaceDwarfAction : ChooseRaceIdleAction
	{
	}

	public class ChooseRaceToWizardAction : ChooseRaceBaseAction
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Behaviour.MoveToWizardArea();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// A press during the slide cancels the tween and hands control to the drag state.
			if (Input.GetMouseButton(0) == false)
			{
				return;
			}

			Behaviour.StopMoveToArea();
			Fsm.Event("OneFingerHold");
		}
	}

	public class ChooseRaceToDwarfAction : ChooseRaceBaseAction
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Behaviour.MoveToDwarfArea();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if (Input.GetMouseButton(0) == false)
			{
				return;
			}

			Behaviour.StopMoveToArea();
			Fsm.Event("OneFingerHold");
		}
	}

	public class ChooseRaceIdleAction : ChooseRaceBaseAction
	{
		public override void OnUpdate()
		{
			base.OnUpdate();

			// Idle leaves the panel where it is; any press starts a drag.
			if (Input.GetMouseButton(0))
			{
				Fsm.Event("OneFingerHold");
			}
		}
	}

	public class ChooseRaceToIdleAction : ChooseRaceBaseAction
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Behaviour.MoveToCenterPosition();
		}
	}

	public class ChooseRaceOneFingerControlAction : ChooseRaceBaseAction
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Behaviour.InitTouchData();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if (Input.GetMouseButton(0) == false)
			{
				// On release the drag is resolved into a state event from the distance moved.
				switch (Behaviour.MoveToType())
				{
					case ChooseRaceBehaviour.RaceType.UnKnown:
						Fsm.Event("ReturnToIdle");
						break;
					case ChooseRaceBehaviour.RaceType.Dwarf:
						Fsm.Event("Dwarf");
						break;
					case ChooseRaceBehaviour.RaceType.Wizard:
						Fsm.Event("Wizard");
						break;
					default:
						break;
				}
				return;
			}
			// While held, the panel follows the pointer every frame.
			Behaviour.UpdateTouchData();
		}
	}

	#endregion

	/// <summary>
	/// Groups the scene parts lit for one race when it is selected.
	/// </summary>
	[System.Serializable]
	public class RoleActiveRelatedParts
	{
		public Animation RoleAnimation;
		public GameObject ParticleGameObject;
		public GameObject FrameGameObject;
		public GameObject ArrowHighlightGameObject;
		public UISprite[] PaperEdges;
	}
}
