using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Factory that builds and caches instances by registered type.
    /// </summary>
    /// <typeparam name="I">Base Type of the created instances</typeparam>
    public class TypeMappedFactory<I> where I:class
    {
        /// <summary>
        /// The mapping from type to constructor
        /// </summary>
        private Dictionary<Type, Func<I>> typeConstructorMapping = new Dictionary<Type, Func<I>>();

        /// <summary>
        /// Cache of factory results
        /// </summary>
        private Dictionary<Type, I> resultCache = new Dictionary<Type, I>();

        /// <summary>
        /// Initializes a new instance of the factory.
        /// </summary>
        public TypeMappedFactory()
        {
        }

        /// <summary>
        /// Factory method to provide object instance, if no builder has been registered for the type, null is returned.
        /// </summary>
        /// <returns>Instance concrete class</returns>
        public T GetInstance<T>() where T:class, I
        {
            var t = typeof(T);
            // The first call builds the instance. Later calls return that same cached object until
            // Add re-registers the type.
            if (resultCache.ContainsKey(t))
            {
                return resultCache[t] as T;
            }

            // Unregistered types return null and cache nothing. Lookup is by exact type, not base
            // types.
            if (!typeConstructorMapping.ContainsKey(t))
            {
                return default(T);
            }

            // A builder result that is null or not a T is cached as null and returned as null from
            // then on.
            return (resultCache[t] = typeConstructorMapping[t]() as T) as T;
        }

        /// <summary>
        /// Registers a builder for a type
        /// </summary>
        /// <param name="builder"></param>
        public void Add<T>(Func<I> builder)
            where T:I
        {
            var type = typeof (T);

            if (resultCache.ContainsKey(type))
            {
                // Dropping the cached instance makes the next GetInstance use the new builder.
                resultCache.Remove(type);
            }

            typeConstructorMapping[type] = builder;
        }
    }
}
