using Object = System.Object;

using System;


namespace Brineria
{
    public static class CommandExtensions
    {
        /// <returns>
        /// 0 - ok
        /// 1 - is not executable
        /// -1 - instance is null
        /// </returns>
        public static int TryExecute(this ICommand instance)
        {
            // Here -1 means a null instance, unlike CommandContainer.TryExecute where -1 means a
            // missing key.
            if (instance == null) return -1;
            // Execute runs only after CanExecute returns true.
            if (instance.CanExecute() == false) return 1;
            instance.Execute();
            return 0;
        }

        /// <summary>
        /// Returns TRUE in case the instance can be executed or it's null.
        /// </summary>
        public static bool CanExecuteOrNull(this ICommand instance)
        {
            // Treats an absent command as no restriction, for optional guards.
            if (instance == null) return true;
            return instance.CanExecute();
        }


        /// <summary>
        /// Tries to subscribe a function to an event with id.
        /// </summary>
        public static void TrySubscribe(this IReactiveCommand instance, int eventID, Action action)
        {
            // A null target is ignored; the overloads fix the action to one of the three delegate
            // types ReactiveCommand dispatches.
            if (instance != null) instance.Subscribe(eventID, action);
        }

        /// <summary>
        /// Tries to subscribe a function to an event with id.
        /// </summary>
        public static void TrySubscribe(this IReactiveCommand instance, int eventID, Action<int> action)
        {
            if (instance != null) instance.Subscribe(eventID, action);
        }

        /// <summary>
        /// Tries to subscribe a function to an event with id.
        /// </summary>
        public static void TrySubscribe(this IReactiveCommand instance, int eventID, Action<IReactiveCommand> action)
        {
            if (instance != null) instance.Subscribe(eventID, action);
        }
    }
}
