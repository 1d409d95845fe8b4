namespace Quadanor.Core
{
    using UnityEngine;

    /// <summary>
    /// A component of which the game holds one.
    /// </summary>
    /// <typeparam name="T">The component's own type.</typeparam>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance;

        /// <summary>
        /// Gets the one instance, made on first use on a game object named after it.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return m_instance;
            }
        }
    }
}
