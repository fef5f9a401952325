/*
 * Settable implementation of the WinRT IVectorChangedEventArgs, carrying the change kind and
 * affected index.
 */
namespace ZalteTec.Models
{
    using System;
    using Windows.Foundation.Collections;

    public class VectorChangedEventArgs:IVectorChangedEventArgs
    {
        public Windows.Foundation.Collections.CollectionChange CollectionChange { get; set; }


        public uint Index { get; set; }
    }
}
