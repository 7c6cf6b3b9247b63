using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Minotor.Boundary.Serialization
{
    /// <summary>
    /// Serializes by the runtime type (so the derived class's root element is written) as UTF-8;
    /// the string form declares encoding="utf-8" like the stream form.
    /// </summary>
    public class Utf8XmlSerializer : IXmlSerializer
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly ConcurrentDictionary<Type, XmlSerializer> _serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        public string Serialize(object value)
        {
            using var stream = new MemoryStream();
            SerializeToStream(value, stream);
            return Utf8.GetString(stream.ToArray());
        }

        public void SerializeToStream(object value, Stream stream)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var serializer = _serializers.GetOrAdd(value.GetType(), type => new XmlSerializer(type));
            var settings = new XmlWriterSettings { Encoding = Utf8, CloseOutput = false };
            using var writer = XmlWriter.Create(stream, settings);
            serializer.Serialize(writer, value);
        }
    }
}
