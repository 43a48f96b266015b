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

	// Two wrappers of the same handler are equal, so a listener registered with one can be removed with another.
	public override bool Equals(object obj) {
		DelegateCallable other = obj as DelegateCallable;
		return other != null && Equals(target, other.target);
	}

	public override int GetHashCode() {
		return target == null ? 0 : target.GetHashCode();
	}

	// The wrapped delegate, for receivers that hand the callable on as a click handler.
	public MulticastDelegate Target {
		get { return target as MulticastDelegate; }
	}
}
