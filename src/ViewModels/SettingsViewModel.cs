/*
 * Holds five user settings and keeps each in IsolatedStorageSettings.ApplicationSettings under a
 * key equal to its property name. The constructor starts from built-in defaults and replaces each
 * with the stored value when its key exists. Setters write a changed value to the settings store
 * before raising the change notification, and do nothing when the value is unchanged.
 */
using System;
using System.IO.IsolatedStorage;

namespace WebAxsW.ViewModels
{
    /// <summary>
    /// 設定画面のViewModelクラス
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// スライドショーの間隔(秒)
        /// </summary>
        public int SlideShowInterval
        {
            get
            {
                return this._slideShowInterval;
            }
            // Assigning the current value, such as 2 when the interval is already 2, skips both
            // the store write and the notification.
            set
            {
                if (this._slideShowInterval != value)
                {
                    this._slideShowInterval = value;
                    // Only the settings dictionary is updated here; no Save call is made in this
                    // class.
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    settings["SlideShowInterval"] = value;
                    this.OnPropertyChanged("SlideShowInterval");
                }
            }
        }

        /// <summary>
        /// 自動ロックを無効にするかどうか
        /// </summary>
        public bool DisableAutoLock
        {
            get
            {
                return _disableAutoLock;
            }
            set
            {
                if (_disableAutoLock != value)
                {
                    _disableAutoLock = value;
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    settings["DisableAutoLock"] = value;
                    OnPropertyChanged("DisableAutoLock");
                }
            }
        }

        /// <summary>
        /// 原寸表示モードかどうか
        /// </summary>
        public bool ShowOriginalImage
        {
            get
            {
                return _showOriginalImage;
            }
            set
            {
                if (_showOriginalImage != value)
                {
                    _showOriginalImage = value;
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    settings["ShowOriginalImage"] = value;
                    OnPropertyChanged("ShowOriginalImage");
                }
            }
        }

        /// <summary>
        /// 画像ファイルとみなす最小ファイルサイズ (MB)
        /// </summary>
        public int FileSizeLimit
        {
            get
            {
                return _fileSizeLimit;
            }
            set
            {
                if (_fileSizeLimit != value)
                {
                    _fileSizeLimit = value;
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    settings["FileSizeLimit"] = value;
                    OnPropertyChanged("FileSizeLimit");
                }
            }
        }

        /// <summary>
        /// アイコン表示モードかどうか
        /// </summary>
        public bool IconView
        {
            get
            {
                return _iconView;
            }
            set
            {
                if (_iconView != value)
                {
                    _iconView = value;
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    settings["IconView"] = value;
                    OnPropertyChanged("IconView");
                }
            }
        }

        /// <summary>
        /// Fields are assigned directly rather than through the properties, so loading raises no
        /// notifications and writes nothing back to storage.
        /// </summary>
        public SettingsViewModel()
        {
            // デフォルト値を設定します
            _slideShowInterval = 2;
            _disableAutoLock = false;
            _showOriginalImage = false;
            _fileSizeLimit = 20;
            _iconView = false;

            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            // Each stored value is unboxed with a direct cast, so a key holding another type, such
            // as a long under "SlideShowInterval", throws InvalidCastException here.
            if (settings.Contains("SlideShowInterval"))
            {
                _slideShowInterval = (int)settings["SlideShowInterval"];
            }

            if (settings.Contains("DisableAutoLock"))
            {
                _disableAutoLock = (bool)settings["DisableAutoLock"];
            }

            if (settings.Contains("ShowOriginalImage"))
            {
                _showOriginalImage = (bool)settings["ShowOriginalImage"];
            }

            if (settings.Contains("FileSizeLimit"))
            {
                // Loaded and assigned numbers are used as stored, with no range check, so 0 stays
                // 0.
                _fileSizeLimit = (int)settings["FileSizeLimit"];
            }

            if (settings.Contains("IconView"))
            {
                _iconView = (bool)settings["IconView"];
            }
        }

        /// <summary>
        /// These fields have no initialisers, so the constructor's assignments are the only
        /// defaults.
        /// </summary>
        private int _slideShowInterval;
        private bool _disableAutoLock;
        private bool _showOriginalImage;
        private int _fileSizeLimit;
        private bool _iconView;
    }
}
