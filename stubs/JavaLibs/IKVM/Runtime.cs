// Stand-in for the piece of IKVM's runtime that src/ names: ByteCodeHelper.MapException.
namespace IKVM.Runtime
{
    public static class ByteCodeHelper
    {
        public enum MapFlags
        {
            None
        }

        // Hands the caught exception back as T, or null when it is not one, so the caller rethrows it.
        public static T MapException<T>(global::System.Exception ex, MapFlags flags) where T : global::System.Exception
        {
            return ex as T;
        }
    }
}
