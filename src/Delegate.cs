/// <summary>
/// Placeholder delegate targets. The Empty overloads do nothing for zero to five arguments of any
/// types, and the Default overloads ignore their arguments and return default(Result). They can
/// fill delegate fields or events up front, so invoking them needs no null check.
/// </summary>
public static class Delegate {
  public static void Empty() {
  }

  public static void Empty<First>(First first) {
  }

  public static void Empty<First, Second>(First first, Second second) {
  }

  public static void Empty<First, Second, Third>(First first, Second second, Third third) {
  }

  public static void Empty<First, Second, Third, Forth>(First first, Second second, Third third, Forth forth) {
  }

  public static void Empty<First, Second, Third, Forth, Fifth>(First first, Second second, Third third, Forth forth, Fifth fifth) {
  }

  /// <summary>
  /// Returns null for reference types and zero values for value types.
  /// </summary>
  public static Result Default<Result>() {
    return default(Result);
  }

  public static Result Default<First, Result>(First first) {
    return default(Result);
  }

  public static Result Default<First, Second, Result>(First first, Second second) {
    return default(Result);
  }

  public static Result Default<First, Second, Third, Result>(First first, Second second, Third third) {
    return default(Result);
  }

  public static Result Default<First, Second, Third, Forth, Result>(First first, Second second, Third third, Forth forth) {
    return default(Result);
  }

  public static Result Default<First, Second, Third, Forth, Fifth, Result>(First first, Second second, Third third, Forth forth, Fifth fifth) {
    return default(Result);
  }
}
