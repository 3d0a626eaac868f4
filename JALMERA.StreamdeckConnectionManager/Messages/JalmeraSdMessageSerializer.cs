/*
 * Converts messages to and from JSON with Newtonsoft.Json, embedding each object's type name so an
 * abstract JalmeraSdMessage can be rebuilt as its concrete subclass.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JALMERA.StreamdeckConnectionManager.Messages
{
    internal static class JalmeraSdMessageSerializer
    {
        public static string Serialize(JalmeraSdMessage message)
        {
            return JsonConvert.SerializeObject(message, _settings);
        }

        public static JalmeraSdMessage Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<JalmeraSdMessage>(json, _settings);
        }
        /// <summary>
        /// TypeNameHandling.Objects adds a $type property naming the class, e.g. a hotkey message
        /// becomes {"$type":"JALMERA.StreamdeckConnectionManager.Messages.JalmeraSdHotkeyMessage,
        /// &lt;assembly&gt;","Type":1,"ActionId":"x"}, with Type written as its enum number; the
        /// binder limits which names may be read back.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, SerializationBinder = new MessageTypeBinder() };

        private sealed class MessageTypeBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Any type name that does not resolve to a JalmeraSdMessage subclass is rejected, so
            /// incoming JSON cannot create other types.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (type == null || !typeof(JalmeraSdMessage).IsAssignableFrom(type))
                {
                    throw new JsonSerializationException("Type not allowed: " + typeName);
                }
                return type;
            }
        }
    }
}
