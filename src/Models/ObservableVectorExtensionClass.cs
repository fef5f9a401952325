/*
 * Wraps any INotifyCollectionChanged source in an ObservableVector<T> through an extension method.
 */
using System.Collections.Specialized;

namespace ZalteTec.Models
{
  public static class ObservableVectorExtensionClass
    {
        public static ObservableVector<T> ToObservableVector<T>(this INotifyCollectionChanged s)
        {
            return new ObservableVector<T>(s);
        }
    }
}
