namespace Quadanor.Core.WebServices
{
    /// <summary>
    /// The web settings of the game, set in the scene.
    /// </summary>
    public class WebEnvironment : Singleton<WebEnvironment>
    {
        public enum Host
        {
            CDN
        }

        /// <summary>
        /// The Amazon region's system name, e.g. eu-central-1.
        /// </summary>
        public string Region;

        /// <summary>
        /// The Cognito identity pool id.
        /// </summary>
        public string AmazonIdentityPool;

        /// <summary>
        /// The CDN host: the name of the bucket that holds the game's files.
        /// </summary>
        public string CdnUrl;

        /// <summary>
        /// Gets the URL set for the host.
        /// </summary>
        /// <param name="host">The host.</param>
        public string GetActiveHostUrl(Host host)
        {
            switch (host)
            {
                case Host.CDN:
                    return CdnUrl;
                default:
                    return null;
            }
        }
    }
}
