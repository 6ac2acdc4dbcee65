/*
 * A System.Text.Json converter for DateTime. It writes values in the fixed Format pattern, but
 * reads them with DateTime.Parse. So any string that parses under the current culture is accepted,
 * and a null JSON value makes Parse throw.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WebMes_L8.Configurations
{
    public class DateTimeConverter : JsonConverter<DateTime>
    {
        public const string Format = "yyyy-MM-dd HH:mm:ss";

        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return DateTime.Parse(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(Format));
        }
    }
}
