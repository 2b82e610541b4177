/*
 * Copies a fact, keeping its scope and code; null arguments fall back to the original's values.
 */
namespace BRARIMEX {
  public static class FactUtils {
    public static Fact Copy(this Fact fact, object error = null, object userData = null) {
      return new Fact(fact.scope, fact.errorCode, error ?? fact.Info, userData ?? fact.userData);
    }
  }
}
