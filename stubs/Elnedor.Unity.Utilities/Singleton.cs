// Stand-in for Elnedor.Unity.Utilities.Singleton (outside helper library): one shared instance of
// a plain class, made on first use.
namespace Elnedor.Unity.Utilities
{
    /// <summary>The one shared instance of a plain class.</summary>
    public static class Singleton<T> where T : class, new()
    {
        private static T instance;

        /// <summary>The shared instance, made the first time it is asked for.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}
