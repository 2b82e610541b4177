/*
 * Defines an abstract command that callers check with CanExecute before running Execute, plus a
 * delegate-backed Anonymous subclass built by the Create factories. Anonymous keeps its delegates
 * in untyped Delegate fields and chooses how to call them at run time by testing each delegate's
 * type. This lets the parameterless form and the command-receiving form share one field. A null
 * execute makes Execute do nothing, and a null canExecute makes CanExecute answer true.
 */
using System;
using BRARIMEX.Collections;


namespace Brineria
{

    /// <summary>
    /// Provides a simple implementation of the ICommand.
    /// </summary>
    public abstract class Command : ICommand
    {
        /// <summary>
        /// Provides a cached instatnce of the command that does not do anything.
        /// Returns false on CanExecute(). Read-only.
        /// </summary>
        public static readonly ICommand Reject = Create(null, () => false);

        #region ICommand

        public abstract void Execute();
        public abstract bool CanExecute();

        #endregion

        /// <summary>
        /// Creates and returns the new anonymous command.
        /// </summary>
        public static Anonymous Create(Action execute = null, Func<bool> canExecute = null)
        {
            return new Anonymous(execute, canExecute);
        }

        /// <summary>
        /// Creates and returns the new anonymous command.
        /// </summary>
        public static Anonymous Create(Action<ICommand> execute = null, Func<ICommand, bool> canExecute = null)
        {
            return new Anonymous(execute, canExecute);
        }



        protected Command()
        {
        }






        public sealed class Anonymous : Command
        {
            #region Fields

            /// <summary>
            /// Holds either an Action or an Action&lt;ICommand&gt;; any other delegate type stored
            /// here makes Execute throw.
            /// </summary>
            public Delegate execute;
            /// <summary>
            /// Holds either a Func&lt;bool&gt; or a Func&lt;ICommand, bool&gt;; any other delegate
            /// type stored here makes CanExecute throw.
            /// </summary>
            public Delegate canExecute;

            #endregion


            public Anonymous()
            {
            }

            /// <summary>
            /// Accepts any Delegate without checking its signature, so an unsupported type only
            /// surfaces when Execute or CanExecute runs.
            /// </summary>
            public Anonymous(Delegate execute, Delegate canExecute)
            {
                this.execute = execute;
                this.canExecute = canExecute;
            }

            public void SetExecute(Action action)
            {
                execute = action;
            }
            public void SetExecute(Action<ICommand> action)
            {
                execute = action;
            }
            public void SetCanExecute(Func<bool> action)
            {
                canExecute = action;
            }
            public void SetCanExecute(Func<ICommand, bool> action)
            {
                canExecute = action;
            }

            public void Clear()
            {
                execute = null;
                canExecute = null;
            }


            public override void Execute()
            {
                if (execute == null) return;
                // The type tests run in this order, and the command-receiving form is passed this
                // Anonymous instance.
                if (execute is Action)
                {
                    (execute as Action).Invoke();
                }
                else if (execute is Action<ICommand>)
                {
                    (execute as Action<ICommand>).Invoke(this);
                }
                else
                {
                    throw new Exception("Unknown type of action: " + execute);
                }
            }

            public override bool CanExecute()
            {
                // With no predicate the command counts as executable, so
                // Create(action).CanExecute() returns true.
                if (canExecute == null) return true;
                if (canExecute is Func<bool>)
                {
                    return (canExecute as Func<bool>).Invoke();
                }
                else if (canExecute is Func<ICommand, bool>)
                {
                    return (canExecute as Func<ICommand, bool>)
                        .Invoke(this);
                }
                else
                {
                    throw new Exception("Unknown type of function: " + canExecute);
                }
            }
        }
    }
}
