/*
 * Envelope pairing a name with a raw byte body, serialized by MessagePack.
 */
using MessagePack;

namespace Data
{
    [MessagePackObject]
    public class Message
    {
        /// 0 : Sending
        [Key(0)] public string Name { get; set; }

        /// 1 : Data
        [Key(1)] public byte[] Body { get; set; }
    }
}
