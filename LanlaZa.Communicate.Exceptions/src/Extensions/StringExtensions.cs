/*
 * Tests whether a string is a JSON object by trying the JsonDeserializer parse.
 */
using LanlaZa.Communicate.Exceptions.Deserializers;

namespace LanlaZa.Communicate.Exceptions.Extensions
{
    internal static class StringExtensions
    {
        internal static bool IsJson(this string source)
        {
            var isJSon = false;
            var jsonDeserializer = new JsonDeserializer();
            try
            {
                // JObject.Parse rejects arrays and bare values too; any exception leaves the
                // result false.
                jsonDeserializer.Deserialize(source);
                isJSon = true;
            }
            catch
            {
                // ignored
            }

            return isJSon;
        }
    }
}
