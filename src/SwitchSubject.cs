// Game class missing from the source, written from its callers: a switch before its first case.

/// <summary>
/// The value being switched on, before the first case has given the switch its result type.
/// </summary>
public class SwitchSubject<Value> {

	private readonly Value value;

	/// <summary>
	/// Holds the value that the cases are compared with.
	/// </summary>
	internal SwitchSubject(Value value) {
		this.value = value;
	}

	/// <summary>
	/// Opens the first case; its Then gives the result for a value equal to caseValue.
	/// </summary>
	public SwitchCase<Value> Case(Value caseValue) {
		return new SwitchCase<Value>(value, caseValue);
	}

}
