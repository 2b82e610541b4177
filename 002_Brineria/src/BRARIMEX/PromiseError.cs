/*
 * Exception that carries the promise it came from and the failure reason; its message is built
 * from the reason on first read and reused after that.
 */
using System;
using JetBrains.Annotations;

namespace BRARIMEX {
  public class PromiseError: Exception {
    [CanBeNull]
    protected string message;

    [NotNull] public readonly IFuture promise;
    [CanBeNull] public readonly object reason;

    public PromiseError(IFuture promise, object reason) {
      this.promise = promise;
      this.reason = reason;
    }

    public override string Message {
      get {
        return message ?? (message = reason != null ? reason.ToString() : "unknown error!");
      }
    }
  }
}
