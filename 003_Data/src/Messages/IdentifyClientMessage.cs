/*
 * Serialized payload carrying one ClientType: Grasshopper, Unity or Python.
 */
using MessagePack;

namespace Data.Messages;

[MessagePackObject]
public class IdentifyClientMessage
{
    [Key(0)]
    public ClientType ClientType { get; set; }
}
