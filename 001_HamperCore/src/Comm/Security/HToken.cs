/*
 * Holds a request token; its constructor ignores the bytes and Serialize returns an empty array.
 */
namespace Hamper.Core.Comm.Security
{
    public class HToken
    {
        private float sessionID;

        public HToken(byte[] b)
        {
        }

        public byte[] Serialize()
        {
            return new byte[0];
        }
    }
}
