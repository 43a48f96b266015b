/*
 * Adds per-type work to the serializer contract: checking for and running callbacks of a
 * TypeModel.CallbackType, and creating an instance from a ProtoReader.
 */
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    internal interface IProtoTypeSerializer : IProtoSerializer
    {
        bool HasCallbacks(TypeModel.CallbackType callbackType);
        bool CanCreateInstance();
        object CreateInstance(ProtoReader source);
        void Callback(object value, TypeModel.CallbackType callbackType, SerializationContext context);
    }
}
