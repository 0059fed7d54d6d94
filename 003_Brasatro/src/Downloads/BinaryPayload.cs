/*
 * Holds a byte array as given, keeping the caller's reference, not a copy.
 */
namespace Downloads
{
    internal class BinaryPayload
    {
        internal byte[] payload;

        internal BinaryPayload(byte[] payload)
        {
            this.payload = payload;
        }
    }
}
