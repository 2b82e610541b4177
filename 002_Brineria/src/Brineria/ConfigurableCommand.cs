/*
 * Adds a lazily created PropertyCollection of per-command data to Command, and an Anonymous
 * subclass that runs lists of handlers. Execute passes this command to the execute list.
 * CanExecute is true only when every non-null predicate in the canExecute list agrees. Each
 * Initialize call starts from Clear, which empties both lists and the attached data.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;


namespace Brineria
{
    public abstract class ConfigurableCommand : Command
    {
        #region Protected

        protected PropertyCollection dataObject;

        #endregion



        protected ConfigurableCommand()
        {
        }


        /// <summary>
        /// Attachment of user-specific data.
        /// If the property is null, event in Get will return the nullreference exception.
        /// </summary>
        public PropertyCollection Data
        {
            get { return dataObject; }
        }

        /// <summary>
        /// Attachment of user-specific data.
        /// If the property is null, it will be automatically created.
        /// </summary>		
        public PropertyCollection LazyData
        {
            get { return GetLazyData(); }
        }



        protected PropertyCollection GetLazyData()
        {
            // Creates the collection on first access; Data returns the field directly and can be
            // null until this has run.
            return dataObject ?? (dataObject = new PropertyCollection());
        }



        public sealed class Anonymous : ConfigurableCommand
        {
            #region Fields

            public EventList<Action<ConfigurableCommand>> execute;
            public EventList<Func<ConfigurableCommand, bool>> canExecute;

            #endregion




            public Anonymous()
            {
            }

            public void Initialize(Action<ConfigurableCommand> action)
            {
                // Clearing first replaces earlier handlers and also wipes the attached data, so
                // entries set before Initialize are lost.
                Clear();
                execute += action;
            }

            public void Initialize(Action<ConfigurableCommand> action, Func<ConfigurableCommand, bool> func)
            {
                Clear();
                execute += action;
                canExecute += func;
            }

            public void Clear()
            {
                execute.TryClear();
                canExecute.TryClear();

                if (dataObject != null) dataObject.Clear();
            }


            public override void Execute()
            {
                execute.Execute<ConfigurableCommand>(this);
            }

            public override bool CanExecute()
            {
                // A null or empty predicate list makes the command executable.
                if (canExecute == null || canExecute.Count < 1) return true;

                var enumerator = canExecute.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Null entries are skipped, and the first false result ends the loop;
                    // predicates [true, null, false] give false on the third entry.
                    if (enumerator.current == null) continue;
                    if (enumerator.current(this) == false) return false;
                }
                return true;
            }
        }
    }
}
