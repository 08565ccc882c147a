namespace ObsaDex.MobileConnect.HttpServer
{
    /// <summary>
    /// Provided by the server that hosts this library.
    /// </summary>
    public interface IServerInfoProvider
    {
        string GetApplicationId();
    }
}
