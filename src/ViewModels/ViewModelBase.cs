/*
 * Base class for view models that raise PropertyChanged for a named property, plus an IsLoaded
 * flag.
 */
using System.ComponentModel;
using Windows.UI.Xaml.Navigation;
using System.Runtime.CompilerServices;

namespace ZalteTec.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 判断当前新的数据是否获取成功
        /// </summary>
        public bool IsLoaded { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
