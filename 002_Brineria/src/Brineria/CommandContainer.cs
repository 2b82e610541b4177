/*
 * Maps NameKey32 keys to commands in a dictionary that is created only on first write. Every read
 * path therefore checks for a null dictionary first and reports the key as absent. The indexer
 * setter treats null as removal and otherwise overwrites the entry through Submit.
 */
using System.Collections.Generic;
using BRARIMEX;


namespace Brineria
{
    public class CommandContainer
    {
        #region Property

        public Dictionary<NameKey32, ICommand> commands;

        #endregion


        /// <summary>
        /// Creates the dictionary with the same key comparer that Submit uses, so callers can fill
        /// it directly.
        /// </summary>
        public Dictionary<NameKey32, ICommand> LazyCommands
        {
            get { return commands ?? (commands = new Dictionary<NameKey32, ICommand>(NameKey32.EqualityByKey.Default)); }
        }

        public ICommand this[NameKey32 key]
        {
            get
            {
                if (commands == null) return null;
                ICommand value;
                commands.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if (value == null) Remove(key);
                else this.Submit(key, value,true);
            }
        }


        /// <returns>
        /// 0 - ok
        /// -1 - not found
        /// 1 - cant execute
        /// </returns>
        public int TryExecute(NameKey32 key)
        {
            if (commands == null) return -1;
            ICommand cmd;
            if (commands.TryGetValue(key, out cmd) == false) return -1;
            // A found command whose CanExecute is false returns 1 and is never executed.
            if (cmd.CanExecute() == false) return 1;
            cmd.Execute();
            return 0;
        }

        /// <returns>
        /// TRUE - found and can execute.
        /// </returns>
        public bool CanExecute(NameKey32 key)
        {
            if (commands == null) return false;
            ICommand cmd;
            commands.TryGetValue(key, out cmd);
            return (cmd != null) && cmd.CanExecute();
        }


        public int Submit(NameKey32 key, ICommand value, bool overwrite)
        {
            // A null command is refused with Errors.ARGUMENT_NULL_2 (-12), so stored values stay
            // non-null for Contains and CanExecute.
            if (value == null) return Errors.ARGUMENT_NULL_2;
            if (commands == null) commands = new Dictionary<NameKey32, ICommand>(NameKey32.EqualityByKey.Default);
            else if (overwrite == false && commands.ContainsKey(key)) return -100;
            commands[key] = value;
            return 0;
        }

        public bool Contains(NameKey32 key)
        {
            if (commands == null) return false;
            ICommand cmd;
            commands.TryGetValue(key, out cmd);
            return cmd != null;
        }

        public bool Remove(NameKey32 key)
        {
            if (commands == null) return false;
            return commands.Remove(key);
        }

        public void Clear()
        {
            if (commands != null) commands.Clear();
        }
    }
}
