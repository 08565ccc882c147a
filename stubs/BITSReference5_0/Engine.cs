// Stand-in for the BITS service itself: an in-process transfer engine. Jobs are kept for the
// life of the process; Resume transfers the file (http/https with HttpClient, file: by copy) to
// a temporary file beside the target, moving the job through the BITS states and telling the
// notify interface of each change; Complete moves the temporary file to its target.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace BITSReference5_0
{
    public class BackgroundCopyManager5_0Class : BackgroundCopyManager5_0
    {
        internal static readonly List<Job> Jobs = new List<Job>();

        public void CreateJob(string DisplayName, BG_JOB_TYPE Type, ref GUID pJobId, out IBackgroundCopyJob ppJob)
        {
            var job = new Job(DisplayName);
            pJobId.Data1 = (uint)job.GetHashCode();
            lock (Jobs)
            {
                Jobs.Add(job);
            }
            ppJob = job;
        }

        public void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum)
        {
            lock (Jobs)
            {
                ppEnum = new JobEnumerator(Jobs.ToArray());
            }
        }
    }

    internal class JobEnumerator : IEnumBackgroundCopyJobs
    {
        readonly IBackgroundCopyJob[] _jobs;
        int _next;

        public JobEnumerator(IBackgroundCopyJob[] jobs)
        {
            _jobs = jobs;
        }

        public void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched)
        {
            rgelt = _next < _jobs.Length ? _jobs[_next++] : null;
            pceltFetched = rgelt == null ? 0u : 1u;
        }
    }

    internal class CopyError : IBackgroundCopyError
    {
        readonly BG_ERROR_CONTEXT _context;
        readonly int _code;
        readonly string _description;

        public CopyError(BG_ERROR_CONTEXT context, int code, string description)
        {
            _context = context;
            _code = code;
            _description = description;
        }

        public void GetError(out BG_ERROR_CONTEXT pContext, out int pCode)
        {
            pContext = _context;
            pCode = _code;
        }

        public void GetErrorDescription(uint LanguageId, out string pErrorDescription) => pErrorDescription = _description;
    }

    internal class Job : IBackgroundCopyJob5
    {
        const uint NotifyTransferred = 1, NotifyError = 2, NotifyModification = 8;
        const int HttpErrorBase = unchecked((int)0x80190000);

        readonly string _displayName;
        readonly object _lock = new object();
        string _remoteUrl, _localName, _description;
        uint _notifyFlags = NotifyTransferred | NotifyError;
        IBackgroundCopyCallback2 _notify;
        BG_JOB_STATE _state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
        _BG_JOB_PROGRESS _progress;
        IBackgroundCopyError _error;
        bool _transferring;

        public Job(string displayName)
        {
            _displayName = displayName;
        }

        string TempName => _localName + ".bits.tmp";

        public void AddFile(string RemoteUrl, string LocalName)
        {
            _remoteUrl = RemoteUrl;
            _localName = LocalName;
            _progress.FilesTotal = 1;
        }

        public void Resume()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_SUSPENDED && _state != BG_JOB_STATE.BG_JOB_STATE_ERROR
                    && _state != BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR)
                {
                    return;
                }
                if (_remoteUrl == null)
                {
                    throw new InvalidOperationException("The job has no file to transfer.");
                }
                _state = BG_JOB_STATE.BG_JOB_STATE_QUEUED;
                _error = null;
                Monitor.PulseAll(_lock);
                // A suspended transfer goes on where it stopped; otherwise a new one starts.
                if (!_transferring)
                {
                    _transferring = true;
                    new Thread(Transfer) { IsBackground = true }.Start();
                }
            }
            Modified();
        }

        public void Suspend()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_QUEUED && _state != BG_JOB_STATE.BG_JOB_STATE_CONNECTING
                    && _state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING)
                {
                    return;
                }
                _state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
            }
            Modified();
        }

        public void Cancel()
        {
            lock (_lock)
            {
                if (_state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED || _state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                {
                    throw new InvalidOperationException("The job is already finished.");
                }
                _state = BG_JOB_STATE.BG_JOB_STATE_CANCELLED;
                Monitor.PulseAll(_lock);
            }
            Forget();
            if (_localName != null)
            {
                File.Delete(TempName);
            }
        }

        public void Complete()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                {
                    throw new InvalidOperationException("The job has not transferred its file.");
                }
                File.Delete(_localName);
                File.Move(TempName, _localName);
                _state = BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
            }
            Forget();
        }

        public void GetProgress(out _BG_JOB_PROGRESS pVal) => pVal = _progress;

        public void GetState(out BG_JOB_STATE pVal) => pVal = _state;

        public void GetError(out IBackgroundCopyError ppError)
        {
            ppError = _error ?? throw new InvalidOperationException("The job has no error.");
        }

        public void GetDisplayName(out string pVal) => pVal = _displayName;

        public void SetDescription(string Val) => _description = Val;

        public void GetDescription(out string pVal) => pVal = _description ?? string.Empty;

        public void SetNotifyFlags(uint Val) => _notifyFlags = Val;

        public void SetNotifyInterface(object Val) => _notify = Val as IBackgroundCopyCallback2;

        // Priority, timeout, proxy and cost settings are accepted; this engine has no scheduler.
        public void SetPriority(BG_JOB_PRIORITY Val)
        {
        }

        public void SetNoProgressTimeout(uint Seconds)
        {
        }

        public void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList)
        {
        }

        public void SetProperty(BITS_JOB_PROPERTY_ID PropertyId, BITS_JOB_PROPERTY_VALUE PropertyValue)
        {
        }

        void Forget()
        {
            lock (BackgroundCopyManager5_0Class.Jobs)
            {
                BackgroundCopyManager5_0Class.Jobs.Remove(this);
            }
        }

        /// <summary>
        /// Moves the transfer on to the given state, telling the notify interface, and waits
        /// while the job is suspended; false once the job was cancelled.
        /// </summary>
        bool Proceed(BG_JOB_STATE state)
        {
            lock (_lock)
            {
                while (_state == BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
                {
                    Monitor.Wait(_lock);
                }
                if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                {
                    _transferring = false;
                    return false;
                }
                if (_state == state)
                {
                    return true;
                }
                _state = state;
                if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                {
                    _transferring = false;
                }
            }
            Modified();
            return true;
        }

        void Modified()
        {
            if ((_notifyFlags & NotifyModification) != 0)
            {
                _notify?.JobModification(this, 0);
            }
        }

        void Transfer()
        {
            try
            {
                var uri = new Uri(_remoteUrl);
                using (var source = Open(uri))
                {
                    if (!Proceed(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING))
                    {
                        return;
                    }
                    var buffer = new byte[64 * 1024];
                    _progress.BytesTransferred = 0;
                    using (var target = OpenTarget())
                    {
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (!Proceed(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING))
                            {
                                return;
                            }
                            target.Write(buffer, 0, read);
                            _progress.BytesTransferred += (ulong)read;
                        }
                    }
                    _progress.BytesTotal = _progress.BytesTransferred;
                }
                if (!Proceed(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED))
                {
                    return;
                }
                _progress.FilesTransferred = 1;
                if ((_notifyFlags & NotifyTransferred) != 0)
                {
                    _notify?.JobTransferred(this);
                }
            }
            catch (TransferException e)
            {
                Fail(e.Context, e.Code, e.Message);
            }
            catch (Exception e)
            {
                Fail(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT, e.HResult, (e.InnerException ?? e).Message);
            }
        }

        Stream Open(Uri uri)
        {
            if (!Proceed(BG_JOB_STATE.BG_JOB_STATE_CONNECTING))
            {
                throw new OperationCanceledException();
            }
            if (uri.IsFile)
            {
                if (!File.Exists(uri.LocalPath))
                {
                    throw new TransferException(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE, HttpErrorBase + 404, "The file " + uri.LocalPath + " was not found.");
                }
                _progress.BytesTotal = (ulong)new FileInfo(uri.LocalPath).Length;
                return File.OpenRead(uri.LocalPath);
            }
            var response = new HttpClient().GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new TransferException(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE, HttpErrorBase + (int)response.StatusCode, "The server answered " + (int)response.StatusCode + " " + response.ReasonPhrase + ".");
            }
            _progress.BytesTotal = (ulong)(response.Content.Headers.ContentLength ?? 0);
            return response.Content.ReadAsStreamAsync().Result;
        }

        Stream OpenTarget()
        {
            try
            {
                return File.Create(TempName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new TransferException(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE, e.HResult, e.Message);
            }
        }

        void Fail(BG_ERROR_CONTEXT context, int code, string description)
        {
            lock (_lock)
            {
                _transferring = false;
                if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                {
                    return;
                }
                _state = BG_JOB_STATE.BG_JOB_STATE_ERROR;
                _error = new CopyError(context, code, description);
            }
            if ((_notifyFlags & NotifyError) != 0)
            {
                _notify?.JobError(this, _error);
            }
        }

        class TransferException : Exception
        {
            public TransferException(BG_ERROR_CONTEXT context, int code, string message)
                : base(message)
            {
                Context = context;
                Code = code;
            }

            public BG_ERROR_CONTEXT Context { get; }
            public int Code { get; }
        }
    }
}
