using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Holds the shared instances, such as the loggers, by key
    /// </summary>
    public static class DIContainer
    {
        private static Dictionary<string, object> m_instances = new Dictionary<string, object>();

        public static void Register<T>(string key, T instance)
        {
            m_instances[key] = instance;
        }

        public static T Resolve<T>(string key)
        {
            return (T)m_instances[key];
        }
    }
}
