namespace Quadanor.Core.Social
{
    using System;

    using UnityEngine;

    using global::Amazon;
    using global::Amazon.CognitoIdentity;
    using global::Amazon.CognitoSync.SyncManager;

    using Quadanor.Core.WebServices;

    using Object = UnityEngine.Object;

    /// <summary>
    /// Amazon centralized access point.
    /// </summary>
    public class Amazon : Singleton<Amazon>
    {
        public const string ACCESS_KEY = "YOUR_AWS_ACCESS_KEY";
        public const string SECRET_KEY = "YOUR_AWS_SECRET_KEY";

        /// <summary>
        /// Name of the Cognito dataset that holds one record per successful sign-in, keyed by
        /// sign-in time.
        /// </summary>
        private const string PLAYER_DATA_SET = "UnAuthLogIns";
        
        /// <summary>
        /// Gets the authorization credentials that should be used across the
        /// interactions with Amazon.
        /// </summary>
        public CognitoAWSCredentials Credentials => m_credentials;

        #region PRIVATE MEMBERS
        /// <summary>
        /// The authorization credentials that will be used for the
        /// further communication with Amazon.
        /// </summary>
        private CognitoAWSCredentials m_credentials;

        /// <summary>
        /// The cognito synchronization manager that will be used to
        /// handle the user data on Amazon.
        /// </summary>
        private CognitoSyncManager m_syncManager;

        /// <summary>
        /// The player data stored in the Cognito.
        /// </summary>
        Dataset m_playerInfo;
        
        string m_date;
        string m_accessKey;
        #endregion

        /// <summary>
        /// Gets the Amazon credentials.
        /// </summary>
        /// <param name="callback">Callback action.</param>
        public void GetCredentials(Action<bool> callback)
        {
            // Initialize the unity dll if it haven't yet been initialized.
            UnityInitializer.AttachToGameObject(gameObject);

            // Both region and identity pool must be set. Otherwise the callback gets false at once
            // and no credentials are created, so Credentials keeps its earlier value, which is
            // null on a first call.
            if (string.IsNullOrEmpty(WebEnvironment.Instance.Region) ||
                string.IsNullOrEmpty(WebEnvironment.Instance.AmazonIdentityPool))
            {
                callback.Invoke(false);
                return;
            }

            m_credentials = new CognitoAWSCredentials(
                WebEnvironment.Instance.AmazonIdentityPool, // Identity pool ID
                RegionEndpoint.GetBySystemName(WebEnvironment.Instance.Region) // Region
            );

            // The sync manager must use the same region as the credentials, or it would reach a
            // different Cognito endpoint.
            m_syncManager = new CognitoSyncManager(m_credentials,
                new global::Amazon.CognitoSync.AmazonCognitoSyncConfig {
                    RegionEndpoint = RegionEndpoint.GetBySystemName(WebEnvironment.Instance.Region)
                }
            );

            m_credentials.GetCredentialsAsync(result =>
                {
                    if (result.Exception == null)
                    {
                        // Get the sync time.
                        m_date = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("R");
                        // Get the player identifier for the unauthorized player.
                        m_accessKey = result.Response.AccessKey;
                        m_playerInfo = m_syncManager.OpenOrCreateDataset(PLAYER_DATA_SET);

                        m_playerInfo.Put(m_date, m_accessKey);

                        // Handle sync failure
                        m_playerInfo.OnSyncFailure += (object sender, SyncFailureEventArgs e) =>
                        {
                            Debug.Log("sync failed");
                            callback.Invoke(false);
                        };
                        // Handle sync success
                        m_playerInfo.OnSyncSuccess += (object sender, SyncSuccessEventArgs e) =>
                        {
                            Debug.Log("Sync successful");
                            callback.Invoke(true);
                        };

                        m_playerInfo.SynchronizeAsync();
                    }
                    else
                    {
                        // If fetching the credentials fails, no dataset is touched and no sync is
                        // attempted.
                        callback.Invoke(false);
                    }
                }
            );
        }
    }

}
