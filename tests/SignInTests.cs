namespace Quadanor.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Xunit;

    using Quadanor.Core.Social;
    using Quadanor.Core.WebServices;

    public class SignInTests
    {
        private const string GUID = "0b7c9f4e-3a21-4d5e-8f60-1c2d3e4f5a6b";

        /// <summary>
        /// This is the file Dataset.SynchronizeAsync appends to for a dataset named UnAuthLogIns.
        /// It survives between tests and runs.
        /// </summary>
        private static readonly string m_store = Path.Combine(Path.GetTempPath(), "cognito-sync", "UnAuthLogIns.txt");

        [Fact]
        public void AValidPoolSignsInAndRecordsTheLogIn()
        {
            // Because the store only grows, the test compares line counts instead of expecting a
            // fixed number.
            int linesBefore = File.Exists(m_store) ? File.ReadAllLines(m_store).Length : 0;

            Assert.True(SignIn("eu-west-1", "eu-west-1:" + GUID));

            Assert.Same(SocialManager.Instance.transform, Amazon.Instance.transform.parent);
            string accessKey = null;
            Amazon.Instance.Credentials.GetCredentialsAsync(result => accessKey = result.Response.AccessKey);
            string[] lines = File.ReadAllLines(m_store);
            Assert.True(lines.Length > linesBefore);
            // Dataset lines are "key TAB value", so the log-in's key is its time in "R" (RFC 1123)
            // format and its value is the access key. The time must lie within a minute of now.
            string[] logIn = lines.Last().Split('\t');
            Assert.Equal(accessKey, logIn[1]);
            DateTime date = DateTime.ParseExact(logIn[0], "R", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.UtcNow - date).TotalMinutes) < 1);
        }

        [Fact]
        public void NoSocialsCallsBackAtOnce()
        {
            bool initialized = false;

            SocialManager.Instance.Initialize(() => initialized = true);

            Assert.True(initialized);
        }

        [Fact]
        public void AnEmptyRegionOrPoolFailsAndStillCallsBack()
        {
            Assert.False(SignIn(string.Empty, "eu-west-1:" + GUID));
            Assert.False(SignIn("eu-west-1", string.Empty));
        }

        [Fact]
        public void APoolOfAnotherRegionFailsAndStillCallsBack()
        {
            Assert.False(SignIn("eu-west-1", "us-east-1:" + GUID));
        }

        /// <summary>
        /// Signs in as the program does, asserts that its callback ran, and returns what Amazon answers.
        /// </summary>
        private static bool SignIn(string region, string identityPool)
        {
            WebEnvironment.Instance.Region = region;
            WebEnvironment.Instance.AmazonIdentityPool = identityPool;
            bool initialized = false;
            SocialManager.Instance.Initialize(() => initialized = true, SocialManager.Socials.AMAZON);
            Assert.True(initialized);

            bool? isSuccess = null;
            SocialManager.Instance.Amazon.GetCredentials(result => isSuccess = result);
            // If GetCredentials never called back, Value throws and the test fails instead of
            // reading a default.
            return isSuccess.Value;
        }
    }
}
