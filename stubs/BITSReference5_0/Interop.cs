// Stand-in for the BITS 5.0 COM interop (Background Intelligent Transfer Service), a Windows
// service that can't be had here. These are the interop types the update client calls; the
// engine behind BackgroundCopyManager5_0Class is in Engine.cs.
namespace BITSReference5_0
{
    public struct GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        public ulong Data4;
    }

    public struct _BG_JOB_PROGRESS
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
        public uint FilesTotal;
        public uint FilesTransferred;
    }

    public struct BITS_JOB_PROPERTY_VALUE
    {
        public uint Dword;
    }

    public enum BITS_JOB_PROPERTY_ID
    {
        BITS_JOB_PROPERTY_ID_COST_FLAGS = 1,
    }

    public enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0,
    }

    public enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8,
    }

    public enum BG_ERROR_CONTEXT
    {
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6,
        BG_ERROR_CONTEXT_REMOTE_APPLICATION = 7,
    }

    public enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_PRECONFIG = 0,
        BG_JOB_PROXY_USAGE_NO_PROXY = 1,
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3,
    }

    public enum BG_JOB_PRIORITY
    {
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3,
    }

    public interface BackgroundCopyManager5_0
    {
        void CreateJob(string DisplayName, BG_JOB_TYPE Type, ref GUID pJobId, out IBackgroundCopyJob ppJob);
        void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum);
    }

    public interface IEnumBackgroundCopyJobs
    {
        void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched);
    }

    public interface IBackgroundCopyFile
    {
    }

    public interface IBackgroundCopyError
    {
        void GetError(out BG_ERROR_CONTEXT pContext, out int pCode);
        void GetErrorDescription(uint LanguageId, out string pErrorDescription);
    }

    public interface IBackgroundCopyJob
    {
        void AddFile(string RemoteUrl, string LocalName);
        void Suspend();
        void Resume();
        void Cancel();
        void Complete();
        void GetProgress(out _BG_JOB_PROGRESS pVal);
        void GetState(out BG_JOB_STATE pVal);
        void GetError(out IBackgroundCopyError ppError);
        void GetDisplayName(out string pVal);
        void SetDescription(string Val);
        void GetDescription(out string pVal);
        void SetPriority(BG_JOB_PRIORITY Val);
        void SetNotifyFlags(uint Val);
        void SetNotifyInterface(object Val);
        void SetNoProgressTimeout(uint Seconds);
        void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList);
    }

    public interface IBackgroundCopyJob5 : IBackgroundCopyJob
    {
        void SetProperty(BITS_JOB_PROPERTY_ID PropertyId, BITS_JOB_PROPERTY_VALUE PropertyValue);
    }

    public interface IBackgroundCopyCallback2
    {
        void JobTransferred(IBackgroundCopyJob pJob);
        void JobError(IBackgroundCopyJob pJob, IBackgroundCopyError pError);
        void JobModification(IBackgroundCopyJob pJob, uint dwReserved);
        void FileTransferred(IBackgroundCopyJob pJob, IBackgroundCopyFile pFile);
    }
}
