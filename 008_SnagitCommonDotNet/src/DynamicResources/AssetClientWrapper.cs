/*
 * Builds an asset service client whose base address depends on the server environment reported at
 * construction. The address is chosen in a static helper because it is called inside the
 * base-constructor argument list.
 */
using System.Net.Http;
using SnagitCommonDotNet.ObsaDexServerEnvironment;
using ObsaDex.CloudServices.Api.Clients.AssetService;

namespace SnagitCommonDotNet.DynamicResources
{
    public class AssetClientWrapper : AssetClient
    {
        private const string _devAssetServiceUrl = "http://assets.dev.example/";
        private const string _stageAssetServiceUrl = "http://assets.stage.example/";
        private const string _liveAssetServiceUrl = "http://assets.live.example/";

        public AssetClientWrapper(IServerEnvironmentManager environmentManager) : base(GetAssetConfig(environmentManager.GetServerEnvironment()), new HttpClient(), false)
        {
        }

        private static AssetConfig GetAssetConfig(ServerEnvironment serverEnvironment)
        {
            // Live is the fallback. Development overrides it with the dev URL, Stage with the
            // stage URL, and any other environment keeps live; e.g. Stage fails the first test and
            // passes the second.
            var assetServiceUrl = _liveAssetServiceUrl;
            assetServiceUrl = serverEnvironment == ServerEnvironment.Development ? _devAssetServiceUrl : assetServiceUrl;
            assetServiceUrl = serverEnvironment == ServerEnvironment.Stage ? _stageAssetServiceUrl : assetServiceUrl;

            return new AssetConfig(assetServiceUrl);
        }
    }
}
