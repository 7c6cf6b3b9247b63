/*
 * Turns objects into JSON text and JSON text into typed objects.
 */
namespace Minotor.Boundary.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize(object value);

        T Deserialize<T>(string json);
    }
}
