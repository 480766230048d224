/*
 * Lazily holds one T per closed generic type, built the first time Instance is read, through the
 * nested class's static initializer.
 */
namespace Common.Singleton
{
    public class Provider<T> where T : new()
    {
        private Provider() { }

        public static T Instance
        {
            get
            {
                return SingletonCreator.instance;
            }
        }

        private class SingletonCreator
        {
            /// <summary>
            /// The explicit static constructor stops the runtime from running the field initializer
            /// before Instance is first used.
            /// </summary>
            static SingletonCreator() { }
            /// <summary>
            /// For a reference type, default(T) is null, so new T() runs; for a value type, the
            /// default value itself is kept.
            /// </summary>
            internal static readonly T instance = (default(T) == null) ? new T() : (default(T));
        }
    }
}
