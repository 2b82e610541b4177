/*
 * ProxyCommand forwards to the command in its instance field and stays inert and non-executable
 * while that field is null. CombineCommand runs a set of commands in insertion order and is
 * executable only if every member is.
 */
using System;
using BRARIMEX.Collections;


namespace Brineria
{

    public sealed class ProxyCommand : ICommand
    {
        public ICommand instance;



        #region ICommand

        public void Execute()
        {
            if (instance == null) return;
            instance.Execute();
        }

        public bool CanExecute()
        {
            return (instance != null) && instance.CanExecute();
        }

        #endregion
    }

    

    public sealed class CombineCommand : ICommand
    {
        DynamicArray<ICommand> _commands;



        #region ICommand

        public void Execute()
        {
            if (_commands == null) return;
            for (int i = 0; i < _commands.size; i += 1)
            {
                _commands.array[i].Execute();
            }
        }

        public bool CanExecute()
        {
            // Before any Submit the result is false; once the array exists, removing every command
            // leaves it empty and the result is true.
            if (_commands == null) return false;
            for (int i = 0; i < _commands.size; i += 1)
            {
                if (_commands.array[i].CanExecute() == false) return false;
            }
            return true;
        }

        #endregion


        public void Submit(ICommand value)
        {
            if (_commands == null) _commands = new DynamicArray<ICommand>();
            else if (_commands.Contains(value)) return;
            _commands.Add(value);
        }

        public bool Remove(ICommand value)
        {
            if (_commands == null) return false;
            return _commands.Remove(value);
        }
    }
}
