/*
 * Describes one NAS model type: a numeric id, a caption, and an icon image. Setting Url also
 * builds the icon from that path, so Icon stays null until Url is first given a value, and Icon
 * has no setter of its own.
 */
using System;
using System.Windows.Media.Imaging;

namespace WebAxsW.Models
{
    public class NasTypeItem
    {
        /// <summary>
        /// 機種ID
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                }
            }
        }
        private int _id;

        /// <summary>
        /// 機種名
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                }
            }
        }
        private string _caption;

        /// <summary>
        /// アイコン画像のURL
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                // The icon is rebuilt only when the string actually changes; assigning the same
                // path again keeps the existing BitmapImage.
                if (_url != value)
                {
                    _url = value;
                    // The path is read as a relative URI, so an absolute or null value makes the
                    // Uri constructor throw after _url has already been updated.
                    _icon = new BitmapImage(new Uri(_url, UriKind.Relative));
                }
            }
        }
        private string _url;

        /// <summary>
        /// アイコン画像
        /// </summary>
        public BitmapImage Icon
        {
            get { return _icon; }
        }
        private BitmapImage _icon;
    }
}
