/*
 * Offers a generic static Deserialize that takes a byte array and returns a value of the requested
 * type.
 */
using Newtonsoft.Json;

namespace Hamper.Core.Util
{
    public class HamperUtil
    {
        public static T Deserialize<T>(byte[] token)
        {
            return default(T);
        }
    }
}
