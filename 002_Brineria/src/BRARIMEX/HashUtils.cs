/*
 * Folds values into a running hash: the seed times 31, XORed with the value's hash, wrapping on
 * overflow.
 */
using JetBrains.Annotations;

namespace BRARIMEX {
  public static class HashUtils {
    public const int SALT = 31;

    /// <summary>
    /// A null value leaves the seed unchanged; for example, seed 2 and hash 5 give 62 ^ 5 = 59.
    /// </summary>
    public static int GetHashCode([CanBeNull] object value, int hashCode = default(int)) {
      unchecked {
        return value != null 
          ? (hashCode * SALT) ^ value.GetHashCode() 
          : hashCode;
      }
    }

    public static int GetHashCode<T>(T value, int hashCode = default(int)) where T : struct {
      unchecked {
        return (hashCode * SALT) ^ value.GetHashCode();
      }
    }
  }
}
