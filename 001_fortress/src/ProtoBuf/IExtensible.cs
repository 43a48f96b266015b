/*
 * Lets a type hand out its extension object, creating one only when createIfMissing asks for it.
 */
namespace ProtoBuf
{
    public interface IExtensible
    {
        IExtension GetExtensionObject(bool createIfMissing);
    }
}
