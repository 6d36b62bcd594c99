using System;
using System.Collections.Generic;

namespace Common.Services {

    /// <summary>
    /// Hands out one instance per service type, created on first use.
    /// </summary>
    public class ServiceLocator {

        private static readonly ServiceLocator instance = new ServiceLocator();

        private readonly Dictionary<Type, IService> services = new Dictionary<Type, IService>();

        private ServiceLocator() {
        }

        public static ServiceLocator I {
            get { return instance; }
        }

        public T Get<T>() where T : IService {
            lock (services) {
                IService service;
                if (!services.TryGetValue(typeof(T), out service)) {
                    service = (IService)Activator.CreateInstance(typeof(T), true);
                    services[typeof(T)] = service;
                }
                return (T)service;
            }
        }

        /// <summary>
        /// Makes service the instance that Get&lt;T&gt; hands out, for a service that is not made
        /// by the locator (such as a window).
        /// </summary>
        public void Register<T>(T service) where T : IService {
            lock (services) {
                services[typeof(T)] = service;
            }
        }

    }

}
