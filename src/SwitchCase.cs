// Game class missing from the source, written from its callers: the first case of the fluent switch.

/// <summary>
/// The first case of a switch, waiting for its result; the result's type becomes the switch's.
/// </summary>
public class SwitchCase<Value> {

	private readonly Value value;

	private readonly Value caseValue;

	/// <summary>
	/// Pairs the switched value with the value of this case.
	/// </summary>
	internal SwitchCase(Value value, Value caseValue) {
		this.value = value;
		this.caseValue = caseValue;
	}

	/// <summary>
	/// Gives the result of this case; later cases and the default only apply when it does not
	/// match.
	/// </summary>
	public SwitchExpression<Value, Result> Then<Result>(Result result) {
		return new SwitchExpression<Value, Result>(value, false, default(Result)).Match(caseValue, result);
	}

}
