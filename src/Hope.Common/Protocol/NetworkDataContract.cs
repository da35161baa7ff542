using System;
using System.Collections.Generic;
using System.Reflection;

namespace Hope.Common.Protocol
{
    /// <summary>The parameter key a contract member travels under; contract keys start at 1.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class NetworkKeyAttribute : Attribute
    {
        public byte Key { get; }

        public NetworkKeyAttribute(byte key)
        {
            Key = key;
        }
    }

    public static class NetworkDataContract<T>
    {
        /// <summary>
        /// Fills the contract's members from the keys their attributes name. A missing key, or a
        /// value of another type, leaves the member as it was.
        /// </summary>
        public static void Deserialize(Dictionary<byte, object> parameters, T contract)
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var key = field.GetCustomAttribute<NetworkKeyAttribute>();
                if (key != null && parameters.TryGetValue(key.Key, out object value) && field.FieldType.IsInstanceOfType(value))
                {
                    field.SetValue(contract, value);
                }
            }
        }
    }
}
