/*
 * Checks a condition; a false one only bumps a local value, then returns.
 */
namespace CymeVan
{
    public static class MyAssert
    {
        public static void assert(bool condition)
        {
            if (!condition)
            {
                int i = 1;
                i += 20;
            }
        }
    }
}
