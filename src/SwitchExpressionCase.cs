// Game class missing from the source, written from its callers: a later case of the fluent switch.

/// <summary>
/// A case after the first, waiting for its result.
/// </summary>
public class SwitchExpressionCase<Value, Result> {

	private readonly SwitchExpression<Value, Result> expression;

	private readonly Value caseValue;

	/// <summary>
	/// Pairs the switch so far with the value of this case.
	/// </summary>
	internal SwitchExpressionCase(SwitchExpression<Value, Result> expression, Value caseValue) {
		this.expression = expression;
		this.caseValue = caseValue;
	}

	/// <summary>
	/// Gives the result of this case, used when it is the first case that matches.
	/// </summary>
	public SwitchExpression<Value, Result> Then(Result result) {
		return expression.Match(caseValue, result);
	}

}
