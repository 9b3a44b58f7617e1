// Stand-in for FFImageLoading.Config.Configuration: the settings ImageService works with.
using System.Net.Http;

namespace FFImageLoading.Config
{
    public class Configuration
    {
        /// <summary>The client every download goes through.</summary>
        public HttpClient HttpClient { get; set; }
    }
}
