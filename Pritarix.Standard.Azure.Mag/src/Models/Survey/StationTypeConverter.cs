/*
 * A Json.NET converter that stores int values as strings. WriteJson serializes the int to its JSON
 * text, so 2 becomes "2", and writes that text as a string. ReadJson reads the string and parses
 * it back into an int.
 */
using System;
using Newtonsoft.Json;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.MVVM;
namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    internal class StationTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(int);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string val = serializer.Deserialize<string>(reader);
            return JsonConvert.DeserializeObject<int>(val);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

            string val = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, val);
        }
    }
}
