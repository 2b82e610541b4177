using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Framework {
    /// <summary>
    /// Any node that is a Task must implement this interface
    /// </summary>
    public interface ITaskAssignable {
        Task task {get; set;}
    }

    /// <summary>
    /// Any node that contains Task/s must implement this interface
    /// </summary>
    public interface ISubTasksContainer {
        Task[] GetTasks();
    }

    /// <summary>
    /// Any node that contains BBParameters that should also be included in node bind parameters analysis must impplement this interface.
    /// </summary>
    public interface ISubParametersContainer {
        BBParameter[] GetIncludeParseParameters();
    }
}
