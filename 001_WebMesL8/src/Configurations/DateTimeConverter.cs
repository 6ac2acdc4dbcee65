/*
 * Converts DateTime for System.Text.Json: reading passes the JSON string to DateTime.Parse, so any
 * text Parse accepts is read, while writing always emits the fixed yyyy-MM-dd HH:mm:ss pattern.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 日期转换器
    /// </summary>
    public class DateTimeConverter: JsonConverter<DateTime>
    {
        public const string Format = "yyyy-MM-dd HH:mm:ss";
    
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return DateTime.Parse(reader.GetString()!);
        }
    
        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(Format));
        }
    }
}
