/*
 * A Json.NET converter that stores a TimedPosition as a JSON string holding the position's own
 * JSON text, so the position is nested as escaped text rather than as an object. ReadJson reverses
 * this, and a null string gives a null position rather than an error.
 */
using System;
using Newtonsoft.Json;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.MVVM;
namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    internal class TimedGPSPositionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimedPosition);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string val = serializer.Deserialize<string>(reader);
            if (val != null)
            {
                return JsonConvert.DeserializeObject<TimedPosition>(val);
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

            string val = JsonConvert.SerializeObject(value);
            serializer.Serialize(writer, val);
        }
    }
}
