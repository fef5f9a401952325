/*
 * A list of FolderModel looked up by Name, with an optional ObservableVector copy for UI binding.
 * InitVector builds SongVector from the current folders, and after that the Add and Remove
 * overloads keep the copy in step. These overloads hide the base methods with "new", so calls made
 * through a List<FolderModel> reference skip the vector. Every name lookup takes the first match,
 * so a folder whose name repeats an earlier one is never found by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ZalteTec.Models
{
    public class FolderModelList: List<FolderModel>, INotifyPropertyChanged
    {
        private ObservableVector<Object> _songVector;
        public ObservableVector<Object> SongVector
        {

            get
            {
                return _songVector;
            }
            set
            {
                _songVector = value;
                OnPropertyChanged("SongVector");
            }
        }

        /// <summary>
        /// Builds a new vector each time. Setting SongVector raises PropertyChanged so bindings
        /// switch to it.
        /// </summary>
        public void InitVector()
        {
            ObservableCollection<Object> items = new ObservableCollection<Object>();
            SongVector = items.ToObservableVector<Object>();
            SongVector.Clear();
            foreach (var item in this)
            {
                SongVector.Add(item);
            }
        }

        public List<SongInfo> this[string name]
        {
            get 
            {
                // Throws NullReferenceException when no folder has this name; check with
                // ContainsKey first. The setter ignores unknown names instead.
                return this.FirstOrDefault(x => x.Name == name).List;
            }
            set
            {
                var item = this.FirstOrDefault(x => x.Name == name);
                if (item == null)
                    return;
                item.List = value;
            }
        }

        public bool IsExist(SongInfo song)
        {
            return GetByGuid(song.GUID) != null;
        }

        public FolderModel GetByName(string name)
        {
            return this.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Walks the folders in order, skipping any with a null List, and returns the first song
        /// with this GUID, or null. IsExist uses this, so a song counts as present if any folder
        /// holds it.
        /// </summary>
        public SongInfo GetByGuid(string guid)
        {
            SongInfo song = null;
            foreach (var directory in this)
            {
                if (directory.List != null)
                {
                    song = directory.List.FirstOrDefault(x => x.GUID == guid);
                    if (song != null)
                    {
                        break;
                    }
                }
            }
            return song;
        }

        public bool ContainsKey(string name)
        {
            return this.Any(x => x.Name == name);
        }

        public new void Add(FolderModel model)
        {
            base.Add(model);
            if (SongVector != null)
            {
                SongVector.Add(model);
            }
        }

        public void Add(string name, List<SongInfo> list)
        {
            FolderModel model = new FolderModel(name, list);
            Add(model);
        }

        /// <summary>
        /// List.Remove deletes only the first occurrence of the model, and the vector is updated
        /// only after InitVector has created it.
        /// </summary>
        public new void Remove(FolderModel model)
        {
            base.Remove(model);
            if (SongVector != null)
            {
                _songVector.Remove(model);
            }
        }

        /// <summary>
        /// Removes the first folder with this name; an unknown name changes nothing.
        /// </summary>
        public void Remove(string name)
        {
            var model = this.FirstOrDefault(x => x.Name == name);
            if (model == null)
                return;
            Remove(model);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
