// Game class missing from the source, written from its callers: the entry of the fluent expression switch.

/// <summary>
/// Starts a fluent expression switch: <c>Switch.On(x).Case(a).Then(b).Case(c).Then(d).Default(e)</c>
/// gives the value after the first case equal to x, or the default when no case matches.
/// </summary>
public static class Switch {

	/// <summary>
	/// Starts a switch over the value; also callable as <c>value.On()</c>.
	/// </summary>
	public static SwitchSubject<Value> On<Value>(this Value value) {
		return new SwitchSubject<Value>(value);
	}

}
