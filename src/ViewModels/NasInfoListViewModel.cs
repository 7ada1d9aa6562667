/*
 * Keeps the list of NAS entries and saves it to Settings/NasInfoList.xml in isolated storage with
 * DataContractSerializer. Read does not fill the current instance; it returns a newly deserialized
 * one, so callers must use the return value. On an isolated storage error, Read returns the
 * current instance unchanged. Write creates the Settings folder when it is absent and replaces the
 * file with a full snapshot. It returns true on success and false on an isolated storage error.
 * Other exceptions, such as serialization failures, propagate from both methods.
 */
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;
using WebAxsW.Resources;
using WebAxsW.ViewModels;

namespace WebAxsW.ViewModels
{
    /// <summary>
    /// NASの台帳情報の永続化オブジェクト 
    /// </summary>
    [DataContract]
    public class NasInfoListViewModel : ViewModelBase
    {
        /// <summary>
        /// 台帳データの永続化 
        /// </summary>
        [DataMember]
        public ItemCollection Collection 
        {
            get { return _collection; }
            set
            {
                // Only replacing the whole collection raises this notification; items added or
                // removed inside it raise the ObservableCollection's own events instead.
                if (_collection != value)
                {
                    _collection = value;
                    OnPropertyChanged("Collection");
                }
            }
        }
        [IgnoreDataMember]
        private ItemCollection _collection;

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        public NasInfoListViewModel()
        {
            // Only instances created with new get this empty list, because DataContractSerializer
            // does not run the constructor, so a deserialized instance holds whatever collection
            // the file stored.
            _collection = new ItemCollection();
        }

        /// <summary>
        /// 永続化ファイル読み出し
        /// </summary>
        /// <returns></returns>
        public NasInfoListViewModel Read()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = store.OpenFile("Settings/NasInfoList.xml", System.IO.FileMode.Open))
                {
                    var serializer = new DataContractSerializer(typeof(NasInfoListViewModel));
                    // The 'as' cast yields null if the file's root object is of another type.
                    return serializer.ReadObject(stream) as NasInfoListViewModel;
                }
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                /* Do nothing */
            }

            // This fallback keeps the caller's current instance, so it keeps its existing
            // collection.
            return this;
        }

        /// <summary>
        /// 永続化ファイル書き出し
        /// </summary>
        public bool Write()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists("Settings"))
                    {
                        store.CreateDirectory("Settings");
                    }

                    // CreateFile overwrites any earlier file, so nothing from a previous save is
                    // merged in.
                    using (var stream = store.CreateFile("Settings/NasInfoList.xml"))
                    {
                        var serializer = new DataContractSerializer(typeof(NasInfoListViewModel));
                        serializer.WriteObject(stream, this);
                    }
                }
                return true;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException)
            {
                /* Do nothing */
            }

            // Reached only when an isolated storage error interrupted the save.
            return false;
        }
        /// <summary>
        /// 台帳データコレクションクラス 
        /// </summary>
        public class ItemCollection : ObservableCollection<NasInfoItemViewModel>
        {
            /// <summary>
            /// コンストラクタ 
            /// </summary>
            public ItemCollection()
                : base()
            {
            }
        }


    }
}
