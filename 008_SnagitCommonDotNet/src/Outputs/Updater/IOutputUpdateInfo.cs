/*
 * Update states, plus the per-output record an updater reads and writes: its id and installed
 * version are fixed, while the latest version and state are settable.
 */
using System;

namespace SnagitCommonDotNet.Outputs.Updater
{
    public enum UpdateState
    {
        None,
        Available,
        InProgress,
        PendingRestart,
        NotAvailable
    }
    
    public interface IOutputUpdateInfo
    {
        string PluginId { get; }
        Version CurrentVersion { get; }
        Version LatestAvailableVersion { get; set; }
        UpdateState CurrentUpdateState { get; set; }
    }
}
