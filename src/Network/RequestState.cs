/*
 * Groups a web request with its download task and a completion callback.
 */
using System;
using System.Net;

using Windows.UI.Popups;



namespace ZalteTec.Network
{
    internal class RequestState
    {
        internal WebRequest Request;

        internal ZalteTec.Models.DownloadTask Task;

        internal EventHandler OnCompleted;
    }
}
