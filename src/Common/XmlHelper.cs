/*
 * Converts objects of type T to and from XML with XmlSerializer, either as UTF-8 strings in memory
 * or as files in Windows Storage folders. The string methods let serializer and format exceptions
 * reach the caller. The file methods catch every exception and report failure as false or
 * default(T). Each call builds its own serializer, so the methods share no state and can be called
 * in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.Storage.Streams;

namespace ZalteTec.Common
{
    /// <summary>
    /// 功能说明：本地文件帮助类
    /// </summary>
    public class XmlHelper
    {
        #region 序列化操作

        /// <summary>
        /// Xml序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string XmlSerialize<T>(T obj)
        {
            string xmlString = string.Empty;
            var xmlSerializer = new XmlSerializer(typeof(T));
            using (var memStream = new MemoryStream())
            {
                // The serializer writes bytes into the memory stream, and ToArray copies them out
                // to be decoded as UTF-8 into the returned string.
                xmlSerializer.Serialize(memStream, obj);
                var buffer = memStream.ToArray();
                xmlString = Encoding.UTF8.GetString(buffer, 0, buffer.Count());
            }
            return xmlString;
        }

        /// <summary>
        /// Xml反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static T XmlDeserialize<T>(string xmlString)
        {
            T obj = default(T);
            var xmlSerializer = new XmlSerializer(typeof(T));
            // The string is re-encoded as UTF-8 bytes so the XmlReader has a stream to read. A
            // null string, or XML that does not match T, throws here or in Deserialize, because
            // nothing catches it.
            using (Stream streamReader = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                using (XmlReader xmlReader = XmlReader.Create(streamReader))
                {
                    var o = xmlSerializer.Deserialize(xmlReader);
                    obj = (T)o;
                }
            }
            return obj;
        }

        /// <summary>
        /// 将序列化后的对象保存到指定的文件夹
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="fileName"></param>
        /// <returns>是否保存成功</returns>
        public static async Task<bool> WriteXmlAsync<T>(T obj, StorageFolder folder, string fileName)
        {
            try
            {
                StorageFile file =
                await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                var serializer = new XmlSerializer(typeof(T));

                IRandomAccessStream fileStream = await file.OpenAsync(FileAccessMode.ReadWrite);
                // AsStreamForWrite wraps the WinRT stream as a .NET Stream that XmlSerializer can
                // write to. Disposing it at the end of the using block ends the write.
                using (Stream stream = await Task.Run(() => fileStream.AsStreamForWrite()))
                {
                    serializer.Serialize(stream, obj);
                }
                return true;
            }
            catch (Exception e)
            {
                var msg = e.Message;
                return false;
            }
        }
        public static async Task<bool> WriteXmlAsync<T>(T obj, string fileName)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));

                // This overload always writes to the app's local data folder, so pass
                // ApplicationData.Current.LocalFolder to LoadXmlAsync to read the file back.
                var folder = ApplicationData.Current.LocalFolder;
                var file = await folder.OpenStreamForWriteAsync(fileName, CreationCollisionOption.ReplaceExisting);
                using (file)
                {
                    serializer.Serialize(file, obj);
                }
                return true;
            }
            catch (Exception e)
            {
                var msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 反序列化本地保存的模型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="folder">保存的文件夹</param>
        /// <param name="fileName">保存的文件名称</param>
        /// <returns></returns>
        public static async Task<T> LoadXmlAsync<T>(StorageFolder folder, string fileName)
        {
            T obj = default(T);
            try
            {
                // GetFileAsync throws when the file does not exist, so a missing file reaches the
                // catch block.
                var file = await folder.GetFileAsync(fileName);
                if (file == null) return default(T);
                IRandomAccessStream fileStream = await file.OpenAsync(FileAccessMode.Read);

                var serializer = new XmlSerializer(typeof(T));
                using (Stream stream = await Task.Run(() => fileStream.AsStreamForRead()))
                {
                    obj = (T)serializer.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                var str = e.Message;
                obj = default(T);
            }
            return obj;
        }
        #endregion

    }



}
