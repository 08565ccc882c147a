/*
 * Contract for checking a batch of outputs for updates, updating a single output, and asking
 * whether updates are allowed at all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SnagitCommonDotNet.Outputs.Updater;

namespace SnagitCommonDotNet.Outputs.Updater
{
    public interface IOutputUpdater
    {
        Task CheckForOutputUpdatesAsync(IEnumerable<IOutputUpdateInfo> outputs);
        Task UpdateOutputAsync(IOutputUpdateInfo output);
        bool CanUpdateOutputs();
    }
}
