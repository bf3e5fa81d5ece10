using System.Collections.Generic;

namespace App.Fragments
{
    /// <summary>
    /// Hands objects to fragments that are being created, by key. An entry stays until the same
    /// key is saved again, and is lost with the process.
    /// </summary>
    public class FragmentCache
    {
        static readonly FragmentCache _instance = new FragmentCache();

        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public static FragmentCache Instance
        {
            get { return _instance; }
        }

        public void SaveFragmentParameter(string key, object value)
        {
            lock (_parameters)
            {
                _parameters[key] = value;
            }
        }

        /// <summary>
        /// Null when nothing was saved under the key.
        /// </summary>
        public object GetFragmentParameter(string key)
        {
            lock (_parameters)
            {
                object value;
                _parameters.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
