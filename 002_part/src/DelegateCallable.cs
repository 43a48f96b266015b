using System;
using Boo.Lang;

/// <summary>
/// Wraps a delegate as a Boo ICallable so C# callbacks can be passed where the manager expects
/// ICallable.
/// </summary>
public class DelegateCallable : ICallable {
	private readonly Delegate target;

	public DelegateCallable(Delegate target) {
		this.target = target;
	}

	public object Call(object[] args) {
		return target.DynamicInvoke(args);
	}

	// The wrapped delegate, for receivers that hand the callable on as a click handler.
	public MulticastDelegate Target {
		get { return target as MulticastDelegate; }
	}
}
