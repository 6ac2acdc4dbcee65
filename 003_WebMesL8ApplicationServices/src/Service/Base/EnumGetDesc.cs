/*
 * Extension that gives an enum value's DescriptionAttribute text, falling back to the value's
 * ToString name when the value has no such attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace WebMes_L8.Application.Services.Service.Base
{
    public static class EnumGetDesc
    {
        public static string FetchDescription(this global::System.Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            // No field exists when the value is not a single named member, such as an undefined
            // number or a combination of flags.
            if (field == null)
            {
                return value.ToString();
            }
            DescriptionAttribute[] objArray = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objArray.Length == 0)
            {
                return value.ToString();
            }
            else
            {
                return objArray[0].Description;
            }
        }
    }
}
