/*
 * Writes an object as XML, to a returned string or a given stream.
 */
using System.IO;

namespace Minotor.Boundary.Serialization
{
    public interface IXmlSerializer
    {
        string Serialize(object value);

        void SerializeToStream(object value, Stream stream);
    }
}
