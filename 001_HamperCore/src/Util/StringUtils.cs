/*
 * Converts values between stored and display forms. A Json.NET converter maps OrderStatus to and
 * from its name, and two helpers strip punctuation from phone numbers or add it back.
 */
using System;

using Hamper.Core.Comm;
using Hamper.Core.Util;
using Hamper.Core.Util.Exception;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Hamper.Core.Models;

namespace Hamper.Core.Util
{
    public class OrderStatusEnumConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var stat = (OrderStatus)value;
            switch (stat)
            {
                case OrderStatus.DROPPED:
                    writer.WriteValue("DROPPED");
                    break;
                default:
                    // Any other status is written as its enum name, which is the same text the
                    // DROPPED case writes.
                    writer.WriteValue(stat.ToString());
                    break;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string status = (string)reader.Value;
            OrderStatus? result = null;
            if (status == "DROPPED")
            {
                result = OrderStatus.DROPPED;
            }

            // Any string other than "DROPPED", null included, yields a null result.
            return result;
        }

        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(string));
        }
    }

    public class StringUtils
    {
        public static string UnformatPhoneNumber(string phone_number)
        {
            // An empty string is returned as is. Otherwise parentheses, hyphens and spaces are
            // removed, so "(555) 123 - 4567" becomes "5551234567".
            if (phone_number == "")
                return phone_number;
            else
                return phone_number.Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "").Trim();
        }

        public static string FormatPhoneNumber(string phone_number)
        {
            if (phone_number.Length == 10)
            {
                // Only the length is checked, not whether the characters are digits. Tracing
                // "5551234567": inserting "(" at 0, ") " at 4 and " - " at 9 gives "(555) 123 -
                // 4567", which UnformatPhoneNumber turns back into the original.
                return phone_number.Insert(0, "(").Insert(4, ") ").Insert(9, " - ");
            }
            else
                return phone_number;
        }

    }
}
