using Newtonsoft.Json;

namespace BELTEZA.Game.Shared.Extensions;

/// <summary>
/// The JSON calls the program saves, loads and copies its lists with.
/// </summary>
public static class JsonExtensions
{
    /// <summary>
    /// Writes the concrete type of an object whose declared type is not its own (an abstract
    /// parameter type), so that it is read back as that type.
    /// </summary>
    public static void PrepareTypes() =>
        JsonConvert.DefaultSettings = () => new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

    public static string Serialize(this object value) => JsonConvert.SerializeObject(value);

    public static T Deserialize<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

    /// <summary>
    /// Fills an existing object with the values in the JSON.
    /// </summary>
    public static void Populate(this object target, string json) => JsonConvert.PopulateObject(json, target);

    /// <summary>
    /// A deep copy through JSON.
    /// </summary>
    public static T Duplicate<T>(this T value) => value.Serialize().Deserialize<T>();
}
