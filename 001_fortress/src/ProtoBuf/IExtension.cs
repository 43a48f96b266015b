/*
 * Gives stream access to extension data in pairs: each Begin call returns a Stream that is handed
 * back to the matching End call, and appending also passes a commit flag.
 */
using System.IO;

namespace ProtoBuf
{
    public interface IExtension
    {
        Stream BeginAppend();

        void EndAppend(Stream stream, bool commit);

        Stream BeginQuery();

        void EndQuery(Stream stream);

        int GetLength();
    }
}
