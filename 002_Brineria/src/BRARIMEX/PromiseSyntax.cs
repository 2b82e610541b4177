/*
 * Adds rejection shortcuts to IRejectable. The overloads that take a Process call Reject directly
 * when running on that process's thread, and otherwise queue the call there with NextTick.
 */
namespace BRARIMEX {
    public static class PromiseSyntax {
        public static void RejectNull( this IRejectable rejectable ) {
            rejectable.Reject( null );
        }

        public static void Reject( this IRejectable rejectable, Fact reason ) {
            // Info is used as the reason when it is non-null; otherwise the fact's ToString() is
            // used.
            rejectable.Reject( reason.Info ?? reason.ToString() );
        }

        public static void Reject( this IRejectable rejectable, Process process ) {
            if ( Process.Is( process ) ) {
                rejectable.Reject( null );
            } else {
                process.NextTick<object>( rejectable.Reject, null );
            }
        }

        public static void Reject( this IRejectable rejectable, object reason, Process process ) {
            if ( Process.Is( process ) ) {
                rejectable.Reject( reason );
            } else {
                process.NextTick<object>( rejectable.Reject, reason );
            }
        }
    }
}
