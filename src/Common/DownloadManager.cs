/*
 * Queues download tasks in a shared static list and runs at most five at once. Download marks a
 * task Ready, subscribes to its status changes and calls Excute, which starts the first waiting
 * task. When a task leaves the Start and Ready states, it is dropped from the list and Excute runs
 * again, so each finished slot lets one more task start. A separate completion callback shows a
 * toast for finished or failed downloads.
 */
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using ZalteTec.Network;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteTec.Common
{
    public class DownloadManager
    {
        /// <summary>
        /// Guards the task list and the start decision while a task is queued in Download.
        /// </summary>
        static readonly object Locker = new object();
        const int MAX_COUNT = 5;
        static List<DownloadTask> TaskList = new List<DownloadTask>();

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="task"></param>
        public static void Download(DownloadTask task)
        {
            lock (Locker)
            {
                task.Status = DownloadStatus.Ready;
                // Removing the handler before adding it keeps a single subscription even if the
                // same task is queued again.
                task.StatusChanged -= task_StatusChanged;
                task.StatusChanged += task_StatusChanged;
                TaskList.Add(task);
                Excute();
            }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        static void Excute()
        {
            // Each call starts at most one task. With three tasks running, one call starts the
            // fourth.
            int downloadingCount = TaskList.Count(x => IsDownloading(x));
            if (downloadingCount >= MAX_COUNT)
                return;
            // The first match in list order wins, so waiting tasks start in the order they were
            // queued. Failed and paused tasks also qualify.
            var task = TaskList.FirstOrDefault(x => NeedDownload(x));
            if (task == null)
                return;
            task.IsAbort = false;
            // Counted as running at once, so a second Excute before the response arrives neither
            // starts this task again nor goes past MAX_COUNT.
            task.Status = DownloadStatus.Start;
            if (string.IsNullOrWhiteSpace(task.FileName))
            {
                task.FileName = GetFileName(task);
            }
            DownloadClient down = new DownloadClient();
            down.DownloadFile(task, TaskCompletedHanlder);
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="song"></param>
        /// <returns></returns>
        static string GetFileName(SongInfo song)
        {
            // A DownloadTask is passed here as its SongInfo. A title of "Song" and a singer of
            // "Band" give "Song-Band.mp3".
            return string.Format("{0}-{1}.mp3", song.title,song.singer);
        }

        /// <summary>
        /// 指定任务是否在下载中
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        static bool IsDownloading(DownloadTask x)
        {
            return x.Status == DownloadStatus.Start;
        }

        /// <summary>
        /// 指定任务是否需要下载
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        static bool NeedDownload(DownloadTask x)
        {
            return x.Status == DownloadStatus.Ready
                || x.Status == DownloadStatus.Failed
                || x.Status == DownloadStatus.Pause;
        }

        static void task_StatusChanged(object sender, EventArgs e)
        {
            var task = sender as DownloadTask;
            // Any other status, such as Completed, Failed or Pause, frees a slot. The task is
            // unsubscribed and removed, and the next waiting task is started.
            if (task.Status != DownloadStatus.Start
                && task.Status != DownloadStatus.Ready)
            {
                task.StatusChanged -= task_StatusChanged;
                TaskList.Remove(task);
                Excute();
            }
        }

        static void TaskCompletedHanlder(object sender, object e)
        {
            var msg = "{0}-{1}";
            var task = sender as DownloadTask;
            if (task == null)
            {
                return;
            }
            // Only Completed and Failed produce a toast. The message is the song title, a dash and
            // the status text.
            if (task.Status == DownloadStatus.Completed)
            {
                msg = string.Format(msg, task.title, "下载完成");
            }
            else if (task.Status == DownloadStatus.Failed)
            {
                msg = string.Format(msg, task.title, "下载失败");
            }
            else
            {
                return;
            }
            ToastHelper.DisplayToast(msg);
        }
    }
}
