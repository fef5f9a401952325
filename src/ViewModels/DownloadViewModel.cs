/*
 * Keeps two task lists, user downloads and cache fills, fed by "DownloadSong" and "CacheSong"
 * messages, and persists every unfinished task to one XML file. Each message creates a task unless
 * that list already holds one for the same song, then saves and hands the task to DownloadManager.
 * Load restores saved tasks into the list named by IsCache, marked as stopped. Pausing sets
 * IsAbort and, for queued tasks, Status; resuming goes back through StartDownloadAsync; completion
 * and deletion trigger another save that drops finished tasks.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using System.Collections.Generic;
using System.Linq;

namespace ZalteTec.ViewModels
{
    public class DownloadViewModel : ViewModelBase
    {
        /// <summary>
        /// LoadXmlAsync reads this name from the local folder and SaveToXmlAsync writes it.
        /// </summary>
        private static readonly string DOWNLOAD_FILE = "Download.xml";

        private ObservableVector<object> _downloadtaskList;

        public ObservableVector<object> DownloadTaskList
        {
            get { return _downloadtaskList; }
            set
            {
                _downloadtaskList = value;
                OnPropertyChanged("DownloadTaskList");
            }
        }

        private ObservableVector<object> _cachetaskList;

        public ObservableVector<object> CahceTaskList
        {
            get { return _cachetaskList; }
            set
            {
                _cachetaskList = value;
                OnPropertyChanged("CahceTaskList");
            }
        }

        /// <summary>
        /// One lock per list makes the duplicate check and the add a single step, so two messages
        /// for the same song cannot both add a task to the same list.
        /// </summary>
        private readonly object cacheLocker = new object();
        private readonly object downloadLocker = new object();

        public DownloadViewModel()
        {
            this.DownloadTaskList = new System.Collections.ObjectModel.ObservableCollection<object>().ToObservableVector<object>();
            this.CahceTaskList = new System.Collections.ObjectModel.ObservableCollection<object>().ToObservableVector<object>();

            // The payload must be a SongInfo; anything else, or a song already matched by
            // IsSameSong in DownloadTaskList, is dropped. Every list item is cast to DownloadTask,
            // so the list must hold only DownloadTask objects.
            Messenger.AddListener(this, "DownloadSong", (o, song) =>
            {
                DownloadTask task = null;
                lock (this.downloadLocker)
                {
                    var songInfo = song as SongInfo;
                    if (songInfo == null || DownloadTaskList.Any(x =>
                    {
                        var dt = x as DownloadTask;
                        return dt.IsSameSong(songInfo);
                    }))
                    {
                        return;
                    }
                    task = new DownloadTask(songInfo);

                    task.IsCache = false;
                    // Path changes are relayed as a "LocalPathChanged" message carrying the task.
                    task.LocalPathChanged = (source, args) =>
                    {
                        Messenger.Send(this, "LocalPathChanged", source);
                    };
                    DownloadTaskList.Add(task);
                }


                // The download starts after the lock is released, and the returned Task is not
                // awaited.
                StartDownloadAsync(task);
            });

            // Same flow with IsCache set and CahceTaskList; each list checks only itself, so one
            // song can sit in both lists.
            Messenger.AddListener(this, "CacheSong", (o, song) =>
            {
                DownloadTask task = null;
                lock (this.cacheLocker)
                {
                    var songInfo = song as SongInfo;
                    if (songInfo == null || CahceTaskList.Any(x =>
                    {
                        var dt = x as DownloadTask;
                        return dt.IsSameSong(songInfo);
                    }))
                    {
                        return;
                    }
                    task = new DownloadTask(songInfo);
                    task.IsCache = true;
                    task.LocalPathChanged = (source, args) =>
                    {
                        Messenger.Send(this, "LocalPathChanged", source);
                    };
                    CahceTaskList.Add(task);
                }

                StartDownloadAsync(task);
            });
        }

        /// <summary>
        /// IsLoaded is set before LoadXmlAsync finishes, because that method is not awaited; a
        /// second call still returns at once.
        /// </summary>
        public void Load()
        {
            if (IsLoaded) return;
            LoadXmlAsync();
            IsLoaded = true;
        }

        private string GetFileName(SongInfo song)
        {
            // Title "A" and singer "B" give "A-B.mp3".
            return string.Format("{0}-{1}.mp3", song.title, song.singer);
        }

        private void TaskStatusChangedHanlder(object sender, EventArgs e)
        {
            var task = sender as DownloadTask;

            if (task == null)
                return;

            // For a Completed task with title "A" the toast reads "A-" followed by a fixed
            // completion text; other statuses show nothing.
            string displayText = "{0}-{1}";
            if (task.Status == DownloadStatus.Completed)
            {
                displayText = string.Format(displayText, task.title, "下载完成");
            }
            else
                return;

            ToastHelper.DisplayToast(displayText);
        }

        public async Task StartDownloadAsync(DownloadTask task)
        {
            // Saving first puts the new task into the file before the transfer begins, so a
            // restart brings it back as stopped.
            await SaveToXmlAsync();

            // Removing before adding leaves exactly one subscription when PauseOrStart restarts
            // the same task.
            task.StatusChanged -= TaskCompleted;
            task.StatusChanged += TaskCompleted;
            DownloadManager.Download(task);
        }

        /// <summary>
        /// A completed task is saved out of Download.xml at once, so it is not restored as stopped.
        /// </summary>
        private void TaskCompleted(object sender, EventArgs e)
        {
            if ((sender as DownloadTask).Status == DownloadStatus.Completed)
            {
                // The save is not awaited.
                SaveToXmlAsync();
            }
        }

        public void PauseDownload(DownloadTask task)
        {
            task.IsAbort = true;
            // A queued task leaves the queue at once; a running one stops when its client sees
            // IsAbort.
            if (task.Status == DownloadStatus.Ready)
                task.Status = DownloadStatus.Pause;
        }

        /// <summary>
        /// Completed tasks ignore the toggle; a running or queued task is paused, and any other
        /// status, including Stop, starts the transfer again.
        /// </summary>
        public void PauseOrStart(DownloadTask task)
        {
            if (task.Status == DownloadStatus.Completed)
                return;
            if (task.Status == DownloadStatus.Start || task.Status == DownloadStatus.Ready)
            {
                PauseDownload(task);
            }
            else
            {
                StartDownloadAsync(task);
            }
        }

        /// <summary>
        /// The task is aborted first, then removed from whichever list holds it, and the lists are
        /// saved; a task not in either list is only aborted.
        /// </summary>
        public void Delete(DownloadTask task)
        {
            PauseDownload(task);

            if (DownloadTaskList.Contains(task))
            {
                DownloadTaskList.Remove(task);
                // Returning here means a task found in DownloadTaskList is never looked for in
                // CahceTaskList.
                SaveToXmlAsync();
                return;
            }
            if (CahceTaskList.Contains(task))
            {
                CahceTaskList.Remove(task);
                SaveToXmlAsync();
            }
        }

        private async void LoadXmlAsync()
        {
            StorageFolder storageFolder = ApplicationData.Current.LocalFolder;

            // A null result leaves both lists unchanged.
            List<DownloadTask> tasks = await XmlHelper.LoadXmlAsync<List<DownloadTask>>(storageFolder, DOWNLOAD_FILE);

            if (tasks == null)
                return;

            foreach (var i in tasks)
            {
                if (i.Status != DownloadStatus.Completed)
                {
                    // Any saved status other than Completed becomes Stop, since no transfer is
                    // running after a restart; PauseOrStart then starts it again.
                    i.Status = DownloadStatus.Stop;

                    if (i.IsCache)
                    {
                        CahceTaskList.Add(i);
                    }
                    else
                    {
                        DownloadTaskList.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Cache tasks are written before download tasks, but order does not matter on load because
        /// IsCache picks the list.
        /// </summary>
        private async Task SaveToXmlAsync()
        {
            try
            {
                List<DownloadTask> tasks = new List<DownloadTask>();
                foreach (var i in this.CahceTaskList)
                {
                    var task = i as DownloadTask;
                    if (task.Status != DownloadStatus.Completed)
                    {
                        tasks.Add(task);
                    }
                }

                foreach (var i in this.DownloadTaskList)
                {
                    var task = i as DownloadTask;
                    if (task.Status != DownloadStatus.Completed)
                    {
                        tasks.Add(task);
                    }
                }
                // Completed tasks are left out, so the file only ever holds tasks that still need
                // work.
                await XmlHelper.WriteXmlAsync(tasks, DOWNLOAD_FILE);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }
    }
}
