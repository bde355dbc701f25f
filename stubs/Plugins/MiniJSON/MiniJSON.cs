// Stand-in for the MiniJSON plug-in (its old Hashtable form): jsonDecode gives Hashtable for
// objects, ArrayList for arrays, double for numbers, string, bool and null; null when the text
// is not JSON. The parsing is handed on to LitJson's reader.
using System.Collections;
using LitJson;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            JsonReader reader = new JsonReader(json);
            return reader.Read() ? ReadValue(reader) : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ReadValue(JsonReader reader)
    {
        switch (reader.Token)
        {
            case JsonToken.ObjectStart:
                Hashtable table = new Hashtable();
                while (reader.Read() && reader.Token == JsonToken.PropertyName)
                {
                    string key = (string)reader.Value;
                    reader.Read();
                    table[key] = ReadValue(reader);
                }
                return table;
            case JsonToken.ArrayStart:
                ArrayList list = new ArrayList();
                while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                {
                    list.Add(ReadValue(reader));
                }
                return list;
            case JsonToken.Int:
            case JsonToken.Long:
            case JsonToken.Double:
                return System.Convert.ToDouble(reader.Value);
            case JsonToken.String:
            case JsonToken.Boolean:
                return reader.Value;
            default:
                return null;
        }
    }
}
