using System.ComponentModel;
using System.Reflection;

namespace obrenix.allinone.common.Utils
{
    public static class EnumUtility
    {
        /// <summary>
        /// The member's Description, or its name where it has none.
        /// </summary>
        public static string GetName(System.Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
