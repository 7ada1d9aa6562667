/*
 * Holds one NAS entry for binding and persistence. Each stored value lives in a private field
 * excluded from the data contract and is exposed through a DataMember property. Each setter raises
 * a change notification only when the value differs. AccessName, AccessUrl and Icon are computed
 * on each read from stored values and App.Model.Config, so the setters they depend on also
 * announce them. The default constructor takes defaults from the configuration, while the copy
 * constructor and CopyTo duplicate the persisted properties through their setters. SessionCookie
 * and IsLogin hold login state that is neither serialised nor copied.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Net;
using WebAxsW.Models;
using WebAxsW.Resources;


namespace WebAxsW.ViewModels
{
    /// <summary>
    /// NAS情報のViewModelクラス
    /// </summary>
    [DataContract]
    public class NasInfoItemViewModel : ViewModelBase
    {
        /// <summary>
        /// NAS 登録種別
        /// </summary>
        public enum NasRegistType
        {
            /// <summary>
            /// This is the first member, value 0, so an unassigned field of this type holds it.
            /// </summary>
            BuffaloNasName,		// NAS 接続名
            DnsName,			// インターネットフルネーム
            SharedNasUrl,		// 外部共有
            CustomUrl,			// カスタムURL
        };

        /// <summary>
        /// NAS アクセス種別
        /// </summary>
        public enum NasAccessType
        {
            /// <summary>
            /// This is the first member, value 0; GetAccessUrl builds a URL only for this member.
            /// </summary>
            BuffaloNas,			// NAS 接続
            DnsName,			// インターネットフルネーム
        };

        /// <summary>
        /// NAS 登録種別
        /// </summary>
        [IgnoreDataMember]
        private NasRegistType _registType;

        /// <summary>
        /// NAS アクセス種別
        /// </summary>
        [IgnoreDataMember]
        private NasAccessType _accessType;

        /// <summary>
        /// アクセス名
        /// </summary>
        [IgnoreDataMember]
        private string _nasName;

        /// <summary>
        /// アクセス情報
        /// </summary>
        [IgnoreDataMember]
        private string _accessInfo;

        /// <summary>
        /// ユーザー設定のNAS種類ID
        /// </summary>
        [IgnoreDataMember]
        private int _typeId;

        /// <summary>
        /// ユーザーを保存するかどうか
        /// </summary>
        [IgnoreDataMember]
        private bool _saveUser;

        /// <summary>
        /// ユーザー名
        /// </summary>
        [IgnoreDataMember]
        private string _user;

        /// <summary>
        /// パスワードを保存するかどうか
        /// </summary>
        [IgnoreDataMember]
        private bool _savePassword;

        /// <summary>
        /// パスワード
        /// </summary>
        [IgnoreDataMember]
        private string _password;

        /// <summary>
        /// ログインせずにNASにつなぐかどうか
        /// </summary>
        [IgnoreDataMember]
        private bool _autoLogin;

        /// <summary>
        /// 登録日時
        /// </summary>
        [IgnoreDataMember]
        private DateTime _registDate;

        /// <summary>
        /// NAS 登録種別
        /// </summary>
        [DataMember]
        public NasRegistType RegistType
        {
            get
            {
                return _registType;
            }
            set
            {
                // An equal assignment does nothing and raises no event; the other setters follow
                // the same rule.
                if (_registType != value)
                {
                    _registType = value;
                    OnPropertyChanged("RegistType");
                }
            }
        }

        /// <summary>
        /// NAS アクセス種別
        /// </summary>
        [DataMember]
        public NasAccessType AccessType
        {
            get
            {
                return _accessType;
            }
            set
            {
                if (_accessType != value)
                {
                    _accessType = value;
                    OnPropertyChanged("AccessType");
                    // AccessName and AccessUrl have no fields of their own and are recomputed from
                    // AccessType and AccessInfo, so bindings are told to re-read them here.
                    OnPropertyChanged("AccessName");
                    OnPropertyChanged("AccessUrl");
                }
            }
        }

        /// <summary>
        /// アクセス名
        /// </summary>
        [DataMember]
        public string NasName
        {
            get
            {
                return _nasName;
            }
            set
            {
                if (_nasName != value)
                {
                    _nasName = value;
                    OnPropertyChanged("NasName");
                }
            }
        }

        /// <summary>
        /// アクセス情報
        /// </summary>
        [DataMember]
        public string AccessInfo
        {
            get
            {
                return _accessInfo;
            }
            set
            {
                if (_accessInfo != value)
                {
                    _accessInfo = value;
                    OnPropertyChanged("AccessInfo");
                    // AccessName returns AccessInfo and AccessUrl appends it, so both are
                    // announced as changed as well.
                    OnPropertyChanged("AccessName");
                    OnPropertyChanged("AccessUrl");
                }
            }
        }
        
         /// <summary>
        /// NAS アクセス名
        /// </summary>
        [IgnoreDataMember]
        public string AccessName
        {
            get
            {
                return GetAccessName();
            }
        }

        /// <summary>
        /// ユーザー設定のNAS種類ID
        /// </summary>
        [DataMember]
        public int TypeId
        {
            get
            {
                return _typeId;
            }
            set
            {
                if (_typeId != value)
                {
                    _typeId = value;
                    OnPropertyChanged("TypeId");
                    // Icon is looked up by TypeId, so a TypeId change also announces Icon.
                    OnPropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// ユーザー設定のNAS種類アイコン
        /// </summary>
        [IgnoreDataMember]
        public BitmapImage Icon
        {
            get
            {
                return GetIcon();
            }
        }

        /// <summary>
        /// アクセス先 URL
        /// </summary>
        [IgnoreDataMember]
        public string AccessUrl
        {
            get
            {
                return GetAccessUrl();
            }
        }

        /// <summary>
        /// ユーザーを保存するかどうか
        /// </summary>
        [DataMember]
        public bool SaveUser
        {
            get
            {
                return _saveUser;
            }
            set
            {
                if (_saveUser != value)
                {
                    _saveUser = value;
                    OnPropertyChanged("SaveUser");
                }
            }
        }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [DataMember]
        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged("User");
                }
            }
        }

        /// <summary>
        /// パスワードを保存するかどうか
        /// </summary>
        [DataMember]
        public bool SavePassword
        {
            get
            {
                return _savePassword;
            }
            set
            {
                if (_savePassword != value)
                {
                    _savePassword = value;
                    OnPropertyChanged("SavePassword");
                }
            }
        }

        /// <summary>
        /// パスワード
        /// </summary>
        [DataMember]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// ログインせずにNASにつなぐかどうか
        /// </summary>
        [DataMember]
        public bool AutoLogin
        {
            get
            {
                return _autoLogin;
            }
            set
            {
                if (_autoLogin != value)
                {
                    _autoLogin = value;
                    OnPropertyChanged("AutoLogin");
                }
            }
        }

        /// <summary>
        /// 登録日時
        /// </summary>
        [DataMember]
        public DateTime RegistDate
        {
            get
            {
                return _registDate;
            }
            set
            {
                if (_registDate != value)
                {
                    _registDate = value;
                    OnPropertyChanged("RegistDate");
                }
            }
        }

        /// <summary>
        /// セッション Cookie
        /// </summary>
        [IgnoreDataMember]
        public Cookie SessionCookie
        {
            get;
            set;
        }

        /// <summary>
        /// ログイン状態かどうか
        /// </summary>
        [IgnoreDataMember]
        public bool IsLogin
        {
            get
            {
                // Login state depends only on whether a cookie is held. The cookie is excluded
                // from serialisation and from CopyTo, so a restored or copied entry reports false.
                return (SessionCookie != null);
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public NasInfoItemViewModel()
        {
            // App.Model.Config must already be loaded with at least one NAS type, because the
            // default TypeId comes from the first entry. An empty collection throws here.
            var collection = App.Model.Config.NasTypeList.Collection;

            // Fields are written directly, so construction raises no change notifications.
            _registType = NasRegistType.BuffaloNasName;
            _accessType = NasAccessType.BuffaloNas;
            _nasName = "";
            _accessInfo = "";
            _typeId = collection[0].Id;
            _saveUser = false;
            _user = "";
            _savePassword = false;
            _password = "";
            _autoLogin = false;
            _registDate = DateTime.Now;
        }

        /// <summary>
        /// This does not run the default constructor, so fields start at type defaults: null
        /// strings, enum value 0 and false. CopyTo then overwrites them through the setters, which
        /// raise notifications on the new object for every value that differs.
        /// </summary>
        public NasInfoItemViewModel(NasInfoItemViewModel src)
        {
            src.CopyTo(this);
        }

        /// <summary>
        /// NAS情報を複製します
        /// </summary>
        /// <param name="dst">複製先</param>
        public void CopyTo(NasInfoItemViewModel dst)
        {
            // Copies the eleven persisted properties; SessionCookie is not copied.
            dst.RegistType = this.RegistType;
            dst.AccessType = this.AccessType;
            dst.NasName = this.NasName;
            dst.AccessInfo = this.AccessInfo;
            dst.TypeId = this.TypeId;
            dst.SaveUser = this.SaveUser;
            dst.User = this.User;
            dst.SavePassword = this.SavePassword;
            dst.Password = this.Password;
            dst.AutoLogin = this.AutoLogin;
            dst.RegistDate = this.RegistDate;
        }

        /// <summary>
        /// NAS アクセス名を取得します。
        /// </summary>
        private string GetAccessName()
        {
            // The access name is always the access info, whatever AccessType or RegistType hold.
            return this.AccessInfo;
        }

        /// <summary>
        /// アクセス情報URLを取得します。
        /// </summary>
        /// <returns>NASへのアクセスURL</returns>
        private string GetAccessUrl()
        {
            string accessURL = "";

            // Only AccessType is examined and RegistType plays no part. For BuffaloNas with
            // AccessInfo "mynas", the result is the configured BuffaloNasUrl followed directly by
            // "mynas", with no separator added. DnsName or any other value gives "".
            switch (this.AccessType)
            {
                case NasAccessType.BuffaloNas:
                    {
                        var baseUrl = App.Model.Config.ConnectionInfo.BuffaloNasUrl;
                        accessURL = baseUrl + this.AccessName;
                        break;
                    }
                case NasAccessType.DnsName:
                    {
                        break;
                    }
                default:
                    break;
            }

            return accessURL;
        }

        /// <summary>
        /// NASアクセス情報からアイコンを取得します。
        /// </summary>
        /// <returns>アイコン画像</returns>
        private BitmapImage GetIcon()
        {
            Dictionary<int, NasTypeItem> typeDictionary = App.Model.Config.NasTypeList.TypeDictionary;
            
            // A TypeId missing from the configured dictionary yields a null icon rather than an
            // exception.
            if (typeDictionary.ContainsKey(this.TypeId))
            {
                return typeDictionary[this.TypeId].Icon;
            }

            return null;
        }
    }
}
