/*
 * Queues log strings from any thread and writes them one at a time on a background task through
 * the request log writer. Log enqueues and signals an event. The worker wakes, drains the queue,
 * and waits again until Stop clears the running flag. Start has to run before Stop, because Stop
 * uses the event that Start creates.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ObsaDex.MobileConnect
{
    public class LoggingAgent : ILoggingAgent
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IRequestLogWriter _requestLogWriter;
        private bool _isRunning;

        public LoggingAgent(ITaskFactory taskFactory, IRequestLogWriter requestLogWriter)
        {
            _taskFactory = taskFactory;
            _requestLogWriter = requestLogWriter;
        }

        public void Start()
        {
            _isRunning = true;
            SafeDispose();
            // The event is created signalled, so the first worker pass drains anything logged
            // before Start.
            _autoResetEvent = new AutoResetEvent(true);
            _task = _taskFactory.StartNew(TaskProc);
        }

        public void Stop()
        {
            _isRunning = false;
            _autoResetEvent.Set();
        }

        private void TaskProc()
        {
            // After Stop, the worker makes at most one more drain pass before the loop exits.
            while (_isRunning)
            {
                _autoResetEvent.WaitOne();
                // Cleared before the drain, so a Log call that sets the event after the inner loop
                // sees an empty queue wakes the next pass.
                _autoResetEvent.Reset();
                while (_logQueue.Count > 0)
                {
                    if (_logQueue.TryDequeue(out var logData))
                    {
                        _requestLogWriter.Write(logData);
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly ConcurrentQueue<string> _logQueue = new ConcurrentQueue<string>();
        private AutoResetEvent _autoResetEvent;
        private System.Threading.Tasks.Task _task;

        public void Log(string data)
        {
            _logQueue.Enqueue(data);
            // Before Start, or after disposal, entries only queue up; they are written on the
            // first pass after the next Start.
            if (_autoResetEvent != null)
            {
                _autoResetEvent.Set();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A worker still draining after Stop ends before its event is disposed.
                if (!_isRunning)
                {
                    _task?.Wait();
                }
                SafeDispose();
            }
        }

        /// <summary>
        /// Nulling the field lets Start and Dispose each call this repeatedly without disposing the
        /// event twice.
        /// </summary>
        private void SafeDispose()
        {
            if (_autoResetEvent != null)
            {
                _autoResetEvent.Dispose();
                _autoResetEvent = null;
            }
        }
    }
}
