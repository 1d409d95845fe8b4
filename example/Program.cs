namespace Quadanor.Example
{
    using UnityEngine;

    using Quadanor.Core.Social;
    using Quadanor.Core.WebServices;

    /// <summary>
    /// The start: plays the engine's part for the game's scripts.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The scene's web settings.
            WebEnvironment.Instance.Region = "eu-central-1";
            WebEnvironment.Instance.AmazonIdentityPool = "eu-central-1:6f1c2b8e-4d7a-4e1f-9a3b-2c5d8e7f0a14";
            WebEnvironment.Instance.CdnUrl = "quadanor-cdn";

            SocialManager.Instance.Initialize(() => Debug.Log("Socials are initialized"), SocialManager.Socials.AMAZON);
            Debug.Log(AmazonUtility.GetPreSignedURL("riddlord/labyrinth.png"));
        }
    }
}
