/*
 * Converts objects to and from UTF-8 JSON text with DataContractJsonSerializer.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ZalteTec
{
    public class JsonHelper
    {
        /// <summary>
        /// 获取Json字符串
        /// </summary>
        public static string GetJson<T>(T obj)
        {
            // The runtime type of obj, not T, picks the data contract, so a null obj throws here.
            var _Serializer = new DataContractJsonSerializer(obj.GetType());
            using (MemoryStream _MemoryStream = new MemoryStream())
            {
                _Serializer.WriteObject(_MemoryStream, obj);
                string _Json = Encoding.UTF8.GetString(_MemoryStream.ToArray(), 0, _MemoryStream.ToArray().Length);
                return _Json;
            }
        }

        /// <summary>
        /// 解析
        /// </summary>
        public static T ParseFromJson<T>(string szJson)
        {
            // The new instance only supplies the type to deserialize and is then discarded, so T
            // must have a public parameterless constructor.
            T obj = System.Activator.CreateInstance<T>();
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(szJson)))
            {
                var deserializer = new DataContractJsonSerializer(obj.GetType());
                return (T)deserializer.ReadObject(ms);
            }
        }
    }
}
