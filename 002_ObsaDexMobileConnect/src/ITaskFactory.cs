using System;
using System.Threading.Tasks;

namespace ObsaDex.MobileConnect
{
    /// <summary>
    /// Starts background work; lets the agent's worker be started without a fixed scheduler.
    /// </summary>
    public interface ITaskFactory
    {
        Task StartNew(Action action);
    }

    /// <summary>
    /// Starts the work through Task.Factory as a long-running task, since the worker lives until Stop.
    /// </summary>
    public class SystemTaskFactory : ITaskFactory
    {
        public Task StartNew(Action action) => Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
    }
}
