/*
 * Holds at most one service per type key for an instrument. Registering adds or replaces the entry
 * and then tells the instrument through ServiceRegistered, even on a replacement. Unregistering
 * removes the entry without telling the instrument.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument.Services
{
    public class ServiceBroker
    {
        private readonly Dictionary<Type, object> _exports = new Dictionary<Type, object>();
        private readonly IAudiologyInstrument _audiologyInstrument;

        public ServiceBroker(IAudiologyInstrument audiologyInstrument)
        {
            _audiologyInstrument = audiologyInstrument;
        }

        public void RegisterService<T>(T service)
        {
            if (_exports.ContainsKey(typeof (T)))
            {
                _exports[typeof (T)] = service;
            }
            else
            {
                _exports.Add(typeof (T), service);
            }
            _audiologyInstrument.ServiceRegistered(service);
        }

        public void UnregisterService<T>()
        {
            _exports.Remove(typeof(T));
        }

        public T GetService<T>()
        {
            if (_exports.ContainsKey(typeof(T)))
            {
                // The key is the compile-time T, so a service registered as an interface is found
                // only by asking for that same interface. A missing key gives default(T).
                return ((T)_exports[typeof(T)]);    
            }

            return default(T);
        }
    }
}
