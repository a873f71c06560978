using System;
using System.Collections.Generic;

namespace Nordator.Framework.Common
{
    /// <summary>
    /// Holds one implementation per interface; the platform registers them at start-up, before
    /// any shared code asks for one.
    /// </summary>
    public class DependencyFactory
    {
        static readonly DependencyFactory instance = new DependencyFactory();
        readonly Dictionary<Type, object> dependencies = new Dictionary<Type, object>();

        public static DependencyFactory Instance
        {
            get { return instance; }
        }

        public void Register<T>(T implementation)
        {
            lock (dependencies)
                dependencies[typeof(T)] = implementation;
        }

        /// <summary>
        /// Returns the registered implementation, or default(T) when none is registered.
        /// </summary>
        public T GetDependency<T>()
        {
            object implementation;
            lock (dependencies)
                return dependencies.TryGetValue(typeof(T), out implementation) ? (T)implementation : default(T);
        }
    }
}
