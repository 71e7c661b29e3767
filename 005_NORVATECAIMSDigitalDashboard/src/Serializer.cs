/*
 * Turns an object into DataContract XML text and back through an in-memory stream. Deserialize
 * needs the same T that was used to serialize, or ReadObject fails.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public class Serializer
    {
        public string Serialize<T>(T oData)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(memoryStream, oData);
                // WriteObject leaves the position at the end, so without this rewind ReadToEnd
                // would return an empty string.
                memoryStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(memoryStream);
                return reader.ReadToEnd();
            }
        }

        public T Deserialize<T>(string sXml)
        {
            // The text is encoded as UTF-16 bytes before it is handed to the
            // DataContractSerializer as a stream.
            using (MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(sXml)))
            {
                DataContractSerializer deserializer = new DataContractSerializer(typeof(T));
                T response = (T)deserializer.ReadObject(memoryStream);
                return response;
            }
        }
    }
}
