/*
 * Starts the requested social services and runs the caller's callback once each started service
 * has reported back. Initialize records each requested service in a pending set before starting
 * it. Each completion handler removes its entry, and an empty set triggers the stored callback.
 * Amazon is the only service: its singleton is reparented under this manager and asked for
 * credentials, and both success and failure count as completion.
 */
namespace Quadanor.Core.Social
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// The social manager that handles all of the interaction with Amazon.
    /// </summary>
    public class SocialManager : Singleton<SocialManager>
    {
        public enum Socials
        {
            AMAZON
        }

        /// <summary>
        /// Gets the Amazon service.
        /// </summary>
        public Amazon Amazon => m_amazon; 

        /// <summary>
        /// Stored by Initialize and run by OnSocialInitialized once the pending set is empty.
        /// </summary>
        private Action m_finalCallback;
        private Amazon m_amazon;
        private HashSet<Socials> m_socialsCallbackSet = new HashSet<Socials>();

        public void Initialize(Action callback, params Socials[] socials)
        {
            // With nothing requested, the callback runs at once and no state is stored.
            if (socials.Length <= 0)
            {
                Debug.Log("Please, specify socials to initialize");
                callback.Invoke();
                return;
            }
            m_finalCallback = callback;

            foreach (Socials social in socials)
            {
                switch (social)
                {
                    case Socials.AMAZON:
                        // Added before InitializeAmazon, so a completion that reports back
                        // immediately still finds its entry to remove.
                        m_socialsCallbackSet.Add(Socials.AMAZON);
                        InitializeAmazon();
                        break;
                    default:
                        // Reached only by values outside the enum's single named member, such as
                        // cast integers; these are just logged and never enter the pending set.
                        Debug.LogWarning("Some of your socials are not recognized by Social system.");
                        break;
                }
            }
        }

        private void OnSocialInitialized(Socials social)
        {
            m_socialsCallbackSet.Remove(social);
            
            if (m_socialsCallbackSet.Count == 0)
            {
                m_finalCallback.Invoke();
            }
        }

        private void InitializeAmazon()
        {
            m_amazon = Amazon.Instance;
            m_amazon.transform.SetParent(transform);
            m_amazon.GetCredentials(OnAmazonInitialized);
        }

        private void OnAmazonInitialized(bool isSuccess)
        {
            if (isSuccess)
            {
                Debug.Log("Amazon authorization ran properly");
            }
            else
            {
                Debug.Log("Amazon authorization ran with errors");
            }

            // A failed login also completes the service, so the final callback does not wait on
            // it.
            OnSocialInitialized(Socials.AMAZON);
        }
    }
}
