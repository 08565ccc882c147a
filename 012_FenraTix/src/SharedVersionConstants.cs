// This file shared between multiple projects
// And is gernerated on the build server.
// Do not edit by hand
internal static class SharedVersionConstants
{
    public const string CurrentMajor = "23";
    public const string CurrentMinor = "2";
    public const string CurrentMaint = "1";
    public const string CurrentBuildNum = "33145";
    public const string CurrentVersion = "23.2.1.33145";
    public const string ProductName = "Snagit";
    public const string CompanyName = "ObsaDex Corporation";
}
