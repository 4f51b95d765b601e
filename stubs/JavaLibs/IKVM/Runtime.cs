// Stand-in for the two pieces of IKVM's runtime that src/ names: the LineNumberTable attribute and ByteCodeHelper.MapException.
namespace IKVM.Attributes
{
    [global::System.AttributeUsage(global::System.AttributeTargets.All)]
    public sealed class LineNumberTableAttribute : global::System.Attribute
    {
        public LineNumberTableAttribute(int line)
        {
        }

        public LineNumberTableAttribute(byte[] table)
        {
        }
    }
}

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
