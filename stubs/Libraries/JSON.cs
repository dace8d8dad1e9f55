// Stand-in for fastJSON's JSON class, handing on to Newtonsoft.Json: property names are written as they are,
// so a payload's property names are the JSON field names.
using Newtonsoft.Json;

namespace fastJSON;

public static class JSON
{
    public static string ToJSON(object? obj) => JsonConvert.SerializeObject(obj);

    public static T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json)!;
}
