/*
 * Wraps Json.NET for reading and writing objects as strings, files and JObject trees. Loading and
 * saving to a file catch exceptions, log them and return null or false. SaveToString and
 * BuildJObject let exceptions propagate. Overloads without settings pass null settings through to
 * Json.NET.
 */
using System;

using Newtonsoft.Json;
using UnityEngine;


namespace Our
{
  public static class JsonHelpers
  {
    #region Public members.

    public static object LoadFromString(Type objectType, string data, JsonSerializerSettings jsonSerializerSettings)
    {
      try
      {
        return JsonConvert.DeserializeObject(data, objectType, jsonSerializerSettings);
      }
      catch (Exception e)
      {
        // The log includes the full raw input text, which makes a parse failure easier to locate.
        Debug.LogError(TAG + StringExtensions.Format_("Failed to load {0}!\n{1}", objectType.Name, data));
        Debug.LogException(e);
        return null;
      }
    }

    public static object LoadFromString(Type objectType, string data)
    {
      return LoadFromString(objectType, data, null);
    }

    /// <summary>
    /// Parse failures are caught and logged inside LoadFromString, which returns null. So this
    /// catch handles only file read errors, and a parse failure reaches the caller as a plain null.
    /// </summary>
    public static object LoadFromFile(Type objectType, string path)
    {
      try
      {
        string data = System.IO.File.ReadAllText(path);
        return LoadFromString(objectType, data);
      }
      catch (Exception e)
      {
        Debug.LogError(TAG + StringExtensions.Format_("Failed to load {0} form {1}!", objectType.Name, path));
        Debug.LogException(e);
        return null;
      }
    }

    public static string SaveToString(object objectToSave, JsonSerializerSettings jsonSerializerSettings)
    {
      // The output is always indented.
      return JsonConvert.SerializeObject(objectToSave, Formatting.Indented, jsonSerializerSettings);
    }

    public static string SaveToString(object objectToSave)
    {
      return SaveToString(objectToSave, null);
    }

    public static bool SaveToFile(object objectToSave, string path)
    {
      try
      {
        // SaveToFile uses the overload without settings, so it cannot take custom serializer
        // settings.
        System.IO.File.WriteAllText(path, SaveToString(objectToSave));
        return true;
      }
      catch (Exception e)
      {
        Debug.LogError(TAG + StringExtensions.Format_("Failed to save {0} to {1}!", objectToSave.GetType().Name, path));
        Debug.LogException(e);
        return false;
      }
    }

    /// <summary>
    /// Serializes straight into a token tree, with no intermediate string. The cast returns null
    /// when the root token is not a JSON object, for example when obj is a list or a number.
    /// </summary>
    public static Newtonsoft.Json.Linq.JObject BuildJObject(object obj, JsonSerializerSettings settings)
    {
      Newtonsoft.Json.Linq.JObject jObject;
      var serializer = JsonSerializer.Create(settings);
      using (var jsonWriter = new Newtonsoft.Json.Linq.JTokenWriter())
      {
        serializer.Serialize(jsonWriter, obj);
        jsonWriter.Flush();

        jObject = jsonWriter.Token as Newtonsoft.Json.Linq.JObject;
      }
      return jObject;
    }

    public static Newtonsoft.Json.Linq.JObject BuildJObject(object obj)
    {
      return BuildJObject(obj, null);
    }

    #endregion // Public members.


    #region Variables.

    private const string TAG = "JsonHelpers: ";

    #endregion // Variables.
  }
}
