/*
 * Exposes an IProtoSerializer through a single read-only property, for types that supply one.
 */
namespace ProtoBuf.Serializers
{
    internal interface ISerializerProxy
    {
        IProtoSerializer Serializer { get; }
    }
}
