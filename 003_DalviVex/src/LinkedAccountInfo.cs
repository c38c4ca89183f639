/*
 * Builds a JSON object describing a linked account and returns it as a string. Only five login
 * types get output, each with "userId" and a numeric "type"; any other type yields null. A token
 * and the device identifier and model are added only when present and, for device fields, when the
 * configuration enables them. A copy is logged with the token masked, while the caller receives
 * the unmasked JSON.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using LitJson;

namespace DalviVex
{
    class LinkedAccountInfo
    {
        /// <summary>
        /// Passes a null token to the four-argument overload, so the result never contains a
        /// "token" property.
        /// </summary>
        public static string ToJson(GCLogInType logInType, string userID, UserModuleConfigurationBase configuration)
        {
            return ToJson(logInType, userID, (string)null, configuration);
        }

        public static string ToJson(GCLogInType logInType, string userID, string token, UserModuleConfigurationBase configuration)
        {
            StringBuilder serializedObject = new StringBuilder();
            var writer = new JsonWriter(serializedObject);
            writer.WriteObjectStart();

            // Any other login type returns null here, before the object is closed or anything is
            // logged.
            switch (logInType)
            {
                case GCLogInType.FACEBOOK_USER:
                case GCLogInType.GAME_CENTER_USER:
                case GCLogInType.EMAIL_USER:
                case GCLogInType.GOOGLE_PLUS_USER:
                case GCLogInType.OTHER_ACCOUNT_USER:
                    writer.WritePropertyName("userId");
                    writer.Write(userID);

                    writer.WritePropertyName("type");
                    // The type is written as its numeric enum value, not as its name.
                    writer.Write((long)logInType);
                    break;

                default:
                    return null;
            }

            // Null and empty tokens are both left out of the object.
            if (!String.IsNullOrEmpty(token))
            {
                writer.WritePropertyName("token");
                writer.Write(token);
            }

            //optional
            if (configuration != null)
            {
                // Each device field needs its tracking flag set and a non-empty value; if either
                // is missing, the property is silently omitted.
                if (configuration._TrackDeviceIdentifier)
                {
                    if (!String.IsNullOrEmpty(configuration.DeviceIdentifier))
                    {
                        writer.WritePropertyName("deviceId");
                        writer.Write(configuration.DeviceIdentifier);
                    }
                }

                if (configuration._TrackDeviceModel)
                {
                    if (!String.IsNullOrEmpty(configuration.DeviceModel))
                    {
                        writer.WritePropertyName("deviceModel");
                        writer.Write(configuration.DeviceModel);
                    }
                }
            }

            writer.WriteObjectEnd();
            string logData = serializedObject.ToString();
            if (!String.IsNullOrEmpty(token))
            {
                // Only the logged copy is masked, and every occurrence of the token text is
                // replaced, including any inside userId or device values.
                logData = logData.Replace(token, "***");
            }
            Debug.Log("LINKED ACCOUNT DATA:" + logData);

            // The string is rebuilt from the builder, so the caller gets the real token, not
            // "***".
            return serializedObject.ToString();
        }
    }
}
