using System.Collections.Generic;

namespace Drarelin
{
    /// <summary>
    /// Holds one instance per service type.
    /// </summary>
    public class ServiceContainer
    {
        #region Variables
        private Dictionary<System.Type, object> services = new Dictionary<System.Type, object>();
        #endregion Variables

        #region Functions
        /// <summary>
        /// Returns the service of this type, creating it when missing and create is true; otherwise
        /// null when missing.
        /// </summary>
        public T GetService<T>(bool create) where T : class, new()
        {
            object service;
            if (!services.TryGetValue(typeof(T), out service) && create)
            {
                service = new T();
                services[typeof(T)] = service;
            }

            return service as T;
        }
        #endregion Functions
    }
}
