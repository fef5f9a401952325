/*
 * SaveAsync serializes the shared SessionState dictionary into one file in the app's local folder,
 * and RestoreAsync reads that file back into it. Call RestoreAsync before reading SessionState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Storage;

namespace ZalteTec.Common
{
    /// <summary>
    /// Session state kept across a suspend that ends in termination: saved to a file in local
    /// storage on suspend and read back on the next launch.
    /// </summary>
    public static class SuspensionManager
    {
        private const string SessionStateFile = "_sessionState.xml";

        private static Dictionary<string, object> _sessionState = new Dictionary<string, object>();

        public static Dictionary<string, object> SessionState
        {
            get { return _sessionState; }
        }

        public static async Task SaveAsync()
        {
            MemoryStream data = new MemoryStream();
            // Every value stored must be a type the DataContractSerializer can write, or saving
            // throws.
            new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(data, _sessionState);
            // ReplaceExisting makes each save overwrite the previous one.
            StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(SessionStateFile, CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteBytesAsync(file, data.ToArray());
        }

        public static async Task RestoreAsync()
        {
            // Throws when no session has been saved yet, since the file does not exist.
            StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(SessionStateFile);
            using (Stream stream = await file.OpenStreamForReadAsync())
            {
                // This swaps in a new dictionary, so references taken from SessionState before the
                // restore keep the old contents.
                _sessionState = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
            }
        }
    }
}
