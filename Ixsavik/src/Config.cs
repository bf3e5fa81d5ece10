/*
 * Keeps one shared configuration object: Register records a Type, and the first Instance<T> call
 * builds it with its parameterless constructor and caches it. Later calls reuse that object and
 * only check that it implements T, so Register must come first; registering again afterwards
 * changes nothing.
 */
namespace Ixsavik
{
    using System;

    public class Config
    {
        private static Config _instance;
        private static Type _configClass;

        private Config.Profile? _currentProfile;
        public Config.Profile CurrentProfile
        {
            get
            {
                // An unset profile reads as Production; only subclasses can pick Stage or
                // Development, through the protected setter.
                if (!_currentProfile.HasValue)
                {
                    _currentProfile = Config.Profile.Production;
                }
                return _currentProfile.Value;
            }
            protected set
            {
                _currentProfile = value;
            }
        }

        public static T Instance<T>() where T : class
        {
            if (_instance == null)
            {
                if (null != _configClass)
                {
                    // The cast throws if the registered type does not derive from Config.
                    _instance = (Config)Activator.CreateInstance(_configClass);
                }
                else
                {
                    throw new Exception("Configuration has not been registered");
                }
            }

            if (!(_instance is T))
            {
                throw new Exception(string.Format("Configuration for '{0}' is not present", typeof(T)));
            }
            return _instance as T;
        }

        public static void Register(Type configClass)
        {
            _configClass = configClass;
        }

        public enum Profile
        {
            Production,
            Stage,
            Development
        }
    }
}
