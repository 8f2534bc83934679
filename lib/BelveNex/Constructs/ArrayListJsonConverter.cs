using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// Writes and reads an ArrayList whose items are all of type T, so a copy (Clone) or a stored
    /// construct gets its items back as T rather than as JSON elements.
    /// </summary>
    public class ArrayListJsonConverter<T> : JsonConverter<ArrayList>
    {
        public override ArrayList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            List<T> items = JsonSerializer.Deserialize<List<T>>(ref reader, options);
            return items == null ? null : new ArrayList(items);
        }

        public override void Write(Utf8JsonWriter writer, ArrayList value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value.Cast<T>().ToList(), options);
        }
    }
}
