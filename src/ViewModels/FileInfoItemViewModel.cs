/*
 * Holds one file or folder entry for data-bound lists and for DataContract serialization, and only
 * Name, SizeText and the Icon setter raise change notifications. Icon is worked out on each read:
 * other file types get the shared icon of their type, while pictures decode their Thumbnail bytes
 * and keep the bitmap only when IsIconCache is set. Static helpers turn seconds since 1970 into
 * local time and byte counts into short size text.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using WebAxsW.Models;

namespace WebAxsW.ViewModels
{
    [DataContract]
    public class FileInfoItemViewModel : ViewModelBase
    {
        [IgnoreDataMember]
        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool IsDirectory { get; set; }

        [DataMember]
        public bool IsWritable { get; set; }

        [DataMember]
        public decimal Size { get; set; }

        [DataMember]
        public DateTime AccessTime { get; set; }

        [DataMember]
        public DateTime ModifyTime { get; set; }

        [DataMember]
        public DateTime ChangeTime { get; set; }

        [DataMember]
        public FileTypeItem.FileTypeId TypeId { get; set; }

        [IgnoreDataMember]
        private BitmapImage _icon;
        /// <summary>
        /// A picture with no Thumbnail returns whatever the Icon setter last stored, which may be
        /// null.
        /// </summary>
        private BitmapImage GetIcon()
        {
            if (TypeId != FileTypeItem.FileTypeId.Picture)
            {
                return App.Model.Config.FileTypeList.TypeDictionary[TypeId].Icon;
            }

            if (Thumbnail == null)
            {
                return _icon;
            }

            // A bitmap cached by an earlier read is returned without decoding again.
            if (_icon != null)
            {
                return _icon;
            }

            // NOTE:Thumbnailが不正な形式でもSetSourceからは例外が発生しない（Thumbnailが不正な状態で画面表示しようとすると例外発生）
            BitmapImage icon = null;
            System.IO.MemoryStream stream = null;
            try
            {
                // If decoding throws, icon stays null; the stream is disposed on both paths.
                stream = new System.IO.MemoryStream(Thumbnail);
                var bitmap = new BitmapImage();
                bitmap.SetSource(stream);
                icon = bitmap;
                stream.Dispose();
                stream = null;
            }
            catch (System.Exception)
            {
                if(stream != null)
                {
                    stream.Dispose();
                }
            }

            // Without IsIconCache each read decodes again and returns a new bitmap.
            if (IsIconCache)
            {
                _icon = icon;
            }
            return icon;
        }
        public void ClearIconCache()
        {
            _icon = null;
        }
        [DataMember]
        public bool IsIconCache { get; set; }

        [IgnoreDataMember]
        public BitmapImage Icon
        {
            get
            {
                return GetIcon();
            }
            // A stored bitmap is returned only for picture entries; other types always get their
            // type icon.
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        [IgnoreDataMember]
        private string _sizeText;
        [DataMember]
        public string SizeText
        {
            get { return _sizeText; }
            set
            {
                if (_sizeText != value)
                {
                    _sizeText = value;
                    OnPropertyChanged("SizeText");
                }
            }
        }

        [DataMember]
        public byte[] Thumbnail { get; set; }

        [IgnoreDataMember]
        public string Url { get; set; }

        /// <summary>
        /// The origin has no time zone, and ToLocalTime treats it as UTC, so value 3600 gives one
        /// hour past the origin in UTC, shown in local time.
        /// </summary>
        public static DateTime ToDateTime(long value)
        {
            var origin = new DateTime(1970, 1, 1);
            return origin.AddSeconds(value).ToLocalTime();
        }

        /// <summary>
        /// Divides by 1024 until the number is under 1000 and pairs it with that step's unit, e.g.
        /// 1536 gives "1.5 KB" and 2048 gives "2 KB". The pattern #.# keeps one decimal and drops a
        /// trailing zero, so zero is handled first as "0 bytes", since the pattern would print
        /// nothing for it.
        /// </summary>
        public static string ToSizeText(decimal size)
        {
            var unitArray = new string[] { "bytes", "KB", "MB", "GB", "TB" };

            if (size == 0)
            {
                return string.Format("0 {0}", unitArray[0]);
            }

            foreach (var unit in unitArray)
            {
                if (size < 1000)
                {
                    return string.Format("{0:#.#} {1}", size, unit);
                }
                else
                {
                    size /= 1024;
                }
            }

            return string.Format("{0:#.#} {1}", size, unitArray[unitArray.Count() - 1]);
        }
    }
}
