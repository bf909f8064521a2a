// Game class missing from the source, written from its callers: the fluent switch once it has a result type.

using System.Collections.Generic;

/// <summary>
/// A switch with a result type: more cases, then the default that ends it. The first matching
/// case wins.
/// </summary>
public class SwitchExpression<Value, Result> {

	private readonly Value value;

	private readonly bool matched;

	private readonly Result result;

	/// <summary>
	/// Holds the switched value and, once a case has matched, that case's result.
	/// </summary>
	internal SwitchExpression(Value value, bool matched, Result result) {
		this.value = value;
		this.matched = matched;
		this.result = result;
	}

	/// <summary>
	/// Opens another case; it only counts when no earlier case has matched.
	/// </summary>
	public SwitchExpressionCase<Value, Result> Case(Value caseValue) {
		return new SwitchExpressionCase<Value, Result>(this, caseValue);
	}

	/// <summary>
	/// Ends the switch: the result of the first matching case, or result when none matched.
	/// </summary>
	public Result Default(Result result) {
		return matched ? this.result : result;
	}

	/// <summary>
	/// Gives the switch that follows a case with the given result: unchanged when an earlier case
	/// has matched or this one does not.
	/// </summary>
	internal SwitchExpression<Value, Result> Match(Value caseValue, Result result) {
		if (matched || !EqualityComparer<Value>.Default.Equals(value, caseValue)) {
			return this;
		}
		return new SwitchExpression<Value, Result>(value, true, result);
	}

}
