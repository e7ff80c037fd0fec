/*
 * Parses JSON text into a JObject returned as dynamic for member access.
 */
using Newtonsoft.Json.Linq;

namespace LanlaZa.Communicate.Exceptions.Deserializers
{
    internal class JsonDeserializer
    {
        internal dynamic Deserialize(string json)
        {
            return JObject.Parse(json);
        }
    }
}
