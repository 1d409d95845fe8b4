// Stand-in for the Cognito parts of the AWS SDK for Unity, which are neither served nor reachable here:
// the identity service and its sync server, played on this machine as ../shared/DESIGN.md says. Not the SDK.
namespace Amazon
{
    using UnityEngine;

    public static class UnityInitializer
    {
        /// <summary>
        /// Nothing to attach: the stand-in calls back at once on the caller's thread.
        /// </summary>
        public static void AttachToGameObject(GameObject gameObject)
        {
        }
    }
}

namespace Amazon.CognitoIdentity
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;

    using Amazon.Runtime;

    /// <summary>
    /// Unauthenticated credentials of an identity pool.
    /// </summary>
    public class CognitoAWSCredentials
    {
        private readonly string m_identityPoolId;
        private readonly RegionEndpoint m_region;
        private ImmutableCredentials m_credentials;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            m_identityPoolId = identityPoolId;
            m_region = region;
        }

        /// <summary>
        /// Calls back with the credentials, the same on later calls, or with the exception of a pool id
        /// that is not "region:guid" of this region.
        /// </summary>
        public void GetCredentialsAsync(Action<CredentialsResult> callback)
        {
            string prefix = m_region.SystemName + ":";
            Guid guid;
            if (!m_identityPoolId.StartsWith(prefix) || !Guid.TryParse(m_identityPoolId.Substring(prefix.Length), out guid))
            {
                callback(new CredentialsResult
                {
                    Exception = new ArgumentException($"Identity pool '{m_identityPoolId}' is not found in {m_region.SystemName}.")
                });
                return;
            }

            if (m_credentials == null)
            {
                const string KEY_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                m_credentials = new ImmutableCredentials("ASIA" + RandomText(16, KEY_CHARACTERS),
                    RandomText(40, KEY_CHARACTERS + "abcdefghijklmnopqrstuvwxyz+/"), RandomText(64, KEY_CHARACTERS));
            }

            callback(new CredentialsResult { Response = m_credentials });
        }

        private static string RandomText(int length, string characters)
        {
            byte[] bytes = new byte[length];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }

            return new string(bytes.Select(b => characters[b % characters.Length]).ToArray());
        }
    }

    public class CredentialsResult
    {
        public Exception Exception { get; internal set; }

        public ImmutableCredentials Response { get; internal set; }
    }
}

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Amazon.CognitoIdentity;

    public class CognitoSyncManager
    {
        public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
        {
        }

        public Dataset OpenOrCreateDataset(string datasetName) => new Dataset(datasetName);
    }

    /// <summary>
    /// Records of a player; the remote store is the file cognito-sync/NAME.txt in the temp folder.
    /// </summary>
    public class Dataset
    {
        private readonly string m_name;
        private readonly Dictionary<string, string> m_records = new Dictionary<string, string>();

        internal Dataset(string name)
        {
            m_name = name;
        }

        public event EventHandler<SyncSuccessEventArgs> OnSyncSuccess;

        public event EventHandler<SyncFailureEventArgs> OnSyncFailure;

        public void Put(string key, string value)
        {
            m_records[key] = value;
        }

        /// <summary>
        /// Appends the records put since the last sync to the store as "key TAB value" lines.
        /// </summary>
        public void SynchronizeAsync()
        {
            try
            {
                string folder = Path.Combine(Path.GetTempPath(), "cognito-sync");
                Directory.CreateDirectory(folder);
                File.AppendAllLines(Path.Combine(folder, m_name + ".txt"), m_records.Select(r => r.Key + "\t" + r.Value));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                OnSyncFailure?.Invoke(this, new SyncFailureEventArgs());
                return;
            }

            m_records.Clear();
            OnSyncSuccess?.Invoke(this, new SyncSuccessEventArgs());
        }
    }

    public class SyncSuccessEventArgs : EventArgs
    {
    }

    public class SyncFailureEventArgs : EventArgs
    {
    }
}
