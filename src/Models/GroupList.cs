using ZalteTec.Common;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Windows.Data.Xml.Dom;
using Windows.Storage;
using Windows.Storage.BulkAccess;
using Windows.Storage.Streams;
using Windows.UI.Notifications;

namespace ZalteTec.Models
{
    /// <summary>
    /// Items are stored as object whatever T is; T is not used by this class.
    /// </summary>
    public class GroupList<T> : List<object>
    {
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Hides List's GetEnumerator so enumeration through this type returns
        /// IEnumerator&lt;object&gt;, which List's enumerator implements.
        /// </summary>
        public new IEnumerator<object> GetEnumerator()
        {
            return base.GetEnumerator();
        }

        public GroupList(string key)
        {
            this.Key = key;
        }
    }
}
