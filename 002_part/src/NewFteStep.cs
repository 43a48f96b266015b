using System;
using Boo.Lang;

/// <summary>
/// One running step of a tutorial: it makes the step's action from the step data's GuideAction
/// (the four named guide actions, else the action class of that name), begins it, and tells its
/// tutorial once the action is done (after the action's PreDone). A forced completion marks the
/// step done without telling the tutorial, which moves on by itself.
/// </summary>
[Serializable]
public class NewFteStep
{
	private NewFteStepData stepData;
	private FteStepAction stepAction;
	private ICallable doneDelegate;
	private bool isForcing;

	public NewFteStep(NewFteStepData data)
	{
		stepData = data;
		stepAction = CreateAction(data);
		stepAction.doneDelegate = OnActionDone;
	}

	/// <summary>
	/// ShowDialog and GuideButton have a widget-UI action for steps marked IsNGUIFte. Any other
	/// name is the class of the action, which takes the step's display data.
	/// </summary>
	protected static FteStepAction CreateAction(NewFteStepData data)
	{
		NewFteDisplayData displayData = data.displayData;
		switch (data.guideAction)
		{
		case NewFteConstants.FteActionOp.ShowTabFlag:
			return new ActionShowTabFlag(displayData);
		case NewFteConstants.FteActionOp.ShowDialog:
			if (displayData.isNGUIFte)
				return new ActionShowDialogNGUI(displayData);
			return new GUIStepAction(displayData);
		case NewFteConstants.FteActionOp.GuideButton:
			if (displayData.isNGUIFte)
				return new GuideControlValueChangedNGUI(displayData);
			return new GuideControlValueChanged(displayData);
		case NewFteConstants.FteActionOp.GuideDragDrop:
			return new GuideDragDropped(displayData);
		}
		Type actionType = typeof(NewFteStep).Assembly.GetType(data.guideAction);
		if (actionType == null || !typeof(FteStepAction).IsAssignableFrom(actionType))
			throw new ArgumentException("A wrong GuideAction of fte step " + data.id + ": " + data.guideAction);
		return (FteStepAction)Activator.CreateInstance(actionType, displayData);
	}

	public virtual NewFteStepData StepData
	{
		get { return stepData; }
	}

	public virtual bool IsDone
	{
		get { return stepAction.IsDone; }
	}

	public virtual void SetDoneDelegate(ICallable del)
	{
		doneDelegate = del;
	}

	// The actions of the immediate-mode GUI begin with their step; the widget-UI ones with the
	// tutorial's id alone.
	public virtual void Begin(int fteId)
	{
		GUIStepAction guiAction = stepAction as GUIStepAction;
		if (guiAction != null)
			guiAction.Begin(fteId, this);
		else
			stepAction.Begin(fteId);
	}

	public virtual void Active(bool active)
	{
		stepAction.Active(active);
	}

	/// <summary>
	/// Ends the step's action and lets the tutorial move on, as the action itself does when the
	/// player did what it asks (a dialog's tap).
	/// </summary>
	public virtual void Complete()
	{
		if (!stepAction.IsDone)
			stepAction.ForceComplete();
	}

	/// <summary>
	/// Ends the step's action (its marks are removed) without telling the tutorial.
	/// </summary>
	public virtual void ForceComplete()
	{
		isForcing = true;
		stepAction.ForceComplete();
		isForcing = false;
	}

	private void OnActionDone(FteStepAction action)
	{
		if (isForcing)
			return;
		action.PreDone();
		if (doneDelegate != null)
			doneDelegate.Call(new object[] { this });
	}
}
