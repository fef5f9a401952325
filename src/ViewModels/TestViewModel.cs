/*
 * Loads a song's lyrics as a list of LyricLine, exposes them for binding, and tracks which line is
 * highlighted as playback time advances. Lyrics come from a cached JSON file in the app's local
 * folder (GetMusicLyric), from text parsed by ProtocolLyric (SetMusicLyricSource), or from a .lrc
 * file beside a played file (PlaySong). Each loader sets isSourceChanged, resets
 * CurrentLyricLineIndex to 0 and then assigns MusicLyricSource, so the reset raises no
 * CurrentLyricLineChanged while the new list raises MusicLyricSourceChanged. SetCurrentLyricLine
 * is then fed playback times and moves the highlight forward. IsLocal chooses whether localSong or
 * webSong names the cache file.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Player;
using ZalteTec.Protocol;
using ZalteTec.UserControls;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ZalteTec.ViewModels
{
    public class TestViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Obtained from PlayerManager when the view model is constructed; PlaySong sets its source
        /// and starts it.
        /// </summary>
        PlayerBase Player = PlayerManager.GetMusicPlayer();

        /** 当前歌曲 ID **/
        public bool IsLocal { get; set; }
        /// <summary>
        /// Read only when IsLocal is false; its gl value forms the cache file name.
        /// </summary>
        public SongInfo webSong { get; set; }
        /// <summary>
        /// Read only when IsLocal is true; its GetHashCode result forms the cache file name.
        /// </summary>
        public SongInfo localSong { get; set; }

        /** 歌词 **/
        const string LYRIC_FILEFOLDER = "qqlyric";
        /// <summary>
        /// Subfolders under LYRIC_FILEFOLDER that keep local and web cache files apart.
        /// </summary>
        const string LYRIC_LOCAL_FILEFOLDER = "local";
        const string LYRIC_WEB_FILEFOLDER = "web";
        /// <summary>
        /// Index into MusicLyricSource of the highlighted line; only loaders reset it, and
        /// SetCurrentLyricLine never moves it backwards.
        /// </summary>
        private int currentLyricLineIndex = 0;

        private List<LyricLine> musicLyricSource;

        /// <summary>
        /// One-shot flag set just before a loader writes CurrentLyricLineIndex = 0, so that write
        /// raises no CurrentLyricLineChanged; the setter clears it.
        /// </summary>
        private bool isSourceChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        #region 属性

        /// <summary>
        /// 歌词绑定
        /// </summary>
        public List<LyricLine> MusicLyricSource
        {
            get
            {
                return musicLyricSource;
            }
            set
            {
                musicLyricSource = value;
                NotifyPropertyChanged("MusicLyricSource");
                // Raised after the property notification with null sender and null args, so
                // handlers cannot rely on either.
                if (MusicLyricSourceChanged != null)
                {
                    MusicLyricSourceChanged(null, null);
                }
            }
        }

        /// <summary>
        /// 当前歌词行
        /// </summary>
        public int CurrentLyricLineIndex
        {
            get
            {
                return currentLyricLineIndex;
            }
            set
            {
                // A flagged write is still stored below but announces nothing.
                if (isSourceChanged)
                {
                    isSourceChanged = false;
                }
                else if (value != -1)
                {
                    // The event receives (old, new) because the field is only overwritten
                    // afterwards; moving from 3 to 5 raises (3, 5). A write of -1 is stored
                    // silently.
                    if (CurrentLyricLineChanged != null)
                        CurrentLyricLineChanged(currentLyricLineIndex, value);
                }
                currentLyricLineIndex = value;
            }
        }
        public event EventHandler MusicLyricSourceChanged;
        public event Action<int, int> CurrentLyricLineChanged;

        #endregion

        #region Method

        /// <summary>
        /// 获取歌词
        /// </summary>
        public async void GetMusicLyric(string keyWord)
        {
            string strFileName;
            string strfilePath;
            if (IsLocal)
            {
                strFileName = GetLocalSongLyricFileName(localSong);
                strfilePath = GetLocalSongLyricFilePath(strFileName);
            }
            else
            {
                strFileName = GetWebSongLyricFileName(webSong);
                strfilePath = GetWebSongLyricFilePath(strFileName);
            }
            // Both paths are relative folder\folder\file strings built by the helpers below, looked
            // up in the app's local folder; a missing file gives null.
            StorageFile file = await ApplicationData.Current.LocalFolder.TryGetItemAsync(strfilePath) as StorageFile;
            if (file != null)//如果文件存在直接读取
            {
                using IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read);
                IInputStream inStream = stream.GetInputStreamAt(0);
                // Disposing the reader also closes inStream.
                using DataReader reader = new DataReader(inStream);
                // Loads the whole file into the reader's buffer in one call, so
                // UnconsumedBufferLength below equals the file size.
                await reader.LoadAsync((uint)stream.Size);
                // DataReader decodes with its default UTF-8 encoding.
                string strContent = reader.ReadString(reader.UnconsumedBufferLength);
                if (!string.IsNullOrEmpty(strContent))
                {
                    // The cached file holds the lyric list as JSON, not raw lyric text.
                    var result = JsonHelper.ParseFromJson<List<LyricLine>>(strContent);
                    // Order matters: flag first so the index reset is silent, then the list
                    // assignment that raises the change events.
                    isSourceChanged = true;
                    CurrentLyricLineIndex = 0;
                    MusicLyricSource = result;
                }
            }
            else
            {
                ProtocolLyric lyric = new ProtocolLyric();
            }
        }
        /// <summary>
        /// 获取歌词文件名称(网络歌曲)
        /// </summary>
        private string GetWebSongLyricFileName(SongInfo song)
        {
            // For a gl value of 123 this gives lyric_123.dat.
            return string.Format("lyric_{0}.dat", song.gl);
        }
        /// <summary>
        /// 获取歌词文件路径(网络歌曲)
        /// </summary>
        private string GetWebSongLyricFilePath(string fileName)
        {
            // With that name the path is qqlyric\web\lyric_123.dat, relative to the app's local
            // folder.
            return string.Format("{0}\\{1}\\{2}", LYRIC_FILEFOLDER, LYRIC_WEB_FILEFOLDER, fileName);
        }
        /// <summary>
        /// 获取歌词文件名称(本地歌曲)
        /// </summary>
        private string GetLocalSongLyricFileName(SongInfo song)
        {
            // Local songs are keyed by the SongInfo hash code rather than by a field.
            return string.Format("lyric_{0}.dat", song.GetHashCode());
        }
        /// <summary>
        /// 获取歌词文件路径(本地歌曲)
        /// </summary>
        private string GetLocalSongLyricFilePath(string fileName)
        {
            return string.Format("{0}\\{1}\\{2}", LYRIC_FILEFOLDER, LYRIC_LOCAL_FILEFOLDER, fileName);
        }
        private void SetMusicLyricSource(string strContent)
        {
            // Empty text, or a parse that yields no lines, leaves the current lyrics and index
            // untouched.
            if (!string.IsNullOrEmpty(strContent))
            {
                var protocol = new ProtocolLyric();
                string strData;
                var songLyric = protocol.ParseLyric(strContent, out strData);
                if (songLyric != null && songLyric.Count > 0)
                {
                    isSourceChanged = true;
                    CurrentLyricLineIndex = 0;
                    MusicLyricSource = songLyric;
                    string strFileName;
                    string strfilePath;
                    if (IsLocal)
                    {
                        strFileName = GetLocalSongLyricFileName(localSong);
                        strfilePath = GetLocalSongLyricFilePath(strFileName);
                    }
                    else
                    {
                        strFileName = GetWebSongLyricFileName(webSong);
                        strfilePath = GetWebSongLyricFilePath(strFileName);
                    }
                }
            }
        }

        /// <summary>
        /// 设置当前歌词行
        /// </summary>
        public void SetCurrentLyricLine(long time)
        {
            if (MusicLyricSource != null)
            {
                if (MusicLyricSource.Count > 0)
                {
                    // Scans forward from the line after the current one to the first line that has
                    // not started yet; the line before it is the last one whose BeginTime is at or
                    // before time. Example: BeginTimes 0, 1000, 2000, current 0, time 1500: i = 1
                    // has 1000, not later; i = 2 has 2000, later, so the new index is 1.
                    for (int i = CurrentLyricLineIndex + 1; i <= MusicLyricSource.Count; i++)
                    {
                        // Testing i == Count first keeps MusicLyricSource[Count] from being read
                        // when the last line has started.
                        if ((i == MusicLyricSource.Count) || (MusicLyricSource[i].BeginTime) > time)
                        {
                            // No newer line has started, so no recolouring and no event.
                            if (CurrentLyricLineIndex == (i - 1))
                                break;
                            // Old line back to white, new line green, then the index write raises
                            // CurrentLyricLineChanged(old, new).
                            MusicLyricSource[CurrentLyricLineIndex].ForegroundColor = new SolidColorBrush(Colors.White);
                            MusicLyricSource[(i - 1)].ForegroundColor = new SolidColorBrush(Colors.Green);
                            CurrentLyricLineIndex = i - 1;
                            break;
                        }
                    }
                }
            }
        }
        #endregion


        public async Task PlaySong(SongInfo song)
        {
            // href3 is used as a full file-system path.
            StorageFile file = await StorageFile.GetFileFromPathAsync(song.href3);
            var stream = await file.OpenAsync(FileAccessMode.Read);
            Player.SetSource(stream, file.ContentType);
            // Strips the name off the path and appends it again plus ".lrc", so C:\Music\a.mp3
            // becomes C:\Music\a.mp3.lrc.
            var filePath = file.Path.Substring(0, file.Path.LastIndexOf(file.Name)) + file.Name + ".lrc";
            bool isHadLRC = await FileHelper.IsExistFile(filePath);
            if (isHadLRC)
            {
                var strContent = await FileHelper.ReadFile(filePath);
                LrcParser parse = new LrcParser();
                var result = await parse.ParseLyric(strContent);
                // Same order as the other loaders: silent index reset, then the list assignment.
                isSourceChanged = true;
                CurrentLyricLineIndex = 0;
                MusicLyricSource = result;
            }
            // Playback starts after any lyrics are loaded, and also when no .lrc file exists.
            Player.Play();
        }

        /// <summary>
        /// 通知前台属性改变
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
