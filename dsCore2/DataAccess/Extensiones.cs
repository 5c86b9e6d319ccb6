/*
 * Serializes the rows remaining in a SQL data reader's current result set into a JSON array with
 * Newtonsoft.Json, writing one object per row and naming each property after its column.
 */
using System.IO;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Text;

namespace dsCore2.DataAccess
{
    public static class Extensiones
    {
        public static string ToJsonString(this SqlDataReader rdr)
        {
            StringWriter sw = new StringWriter(new StringBuilder());
            using (JsonWriter jw = new JsonTextWriter(sw))
            {
                jw.WriteStartArray();
                // Reading starts from the reader's current position, so rows already consumed by
                // an earlier Read are not included.
                while (rdr.Read())
                {
                    jw.WriteStartObject();
                    int c = rdr.FieldCount;
                    for (int i = 0; i < c; i++)
                    {
                        jw.WritePropertyName(rdr.GetName(i));
                        jw.WriteValue(rdr[i]);
                    }
                    jw.WriteEndObject();
                }
                jw.WriteEndArray();
                // The string is taken inside the using block, before the JsonTextWriter is
                // disposed.
                return sw.ToString();
            }
        }
    }
}
