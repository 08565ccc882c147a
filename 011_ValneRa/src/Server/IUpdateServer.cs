/*
 * Defines the one update query, by product settings and OS and .NET version, that update servers
 * implement.
 */
#pragma warning disable 1591

using System;
using TorroTroUtilities;

namespace ValneRa.Server
{
    public interface IUpdateServer
    {
        UpdateData GetUpdates(ProductSettingViewModel psvm, Version os, Version dotNet);
    }
}
#pragma warning restore 1591
