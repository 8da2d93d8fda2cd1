/*
 * Declares an internal static Initialize method with an empty body, plus a private initialized
 * flag.
 */
namespace Bootstrap
{
    internal class StartupHelper
    {
        internal static void Initialize()
        {
        }

        private static bool initialized;
    }
}
