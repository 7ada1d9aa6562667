/*
 * View model for a folder listing. Its serialized part is the full item list All, the capped list
 * LimitAll, the path, focus index, scroll offsets and whether the limit message was shown.
 * SetSubCollection builds the capped and per-type collections from All in one pass, using the
 * configured tile limit and file type dictionary, and then sets HasSubCollection.
 * ClearSubCollection turns off icon caching on the capped pictures and drops every derived
 * collection, while All is kept. The collection setters raise PropertyChanged only when a
 * different instance is assigned.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using WebAxsW.Models;
using FileTypeId = WebAxsW.Models.FileTypeItem.FileTypeId;

namespace WebAxsW.ViewModels
{
		/// <summary>
		/// アクセス先のファイル情報モデルを提供します。
		/// </summary>
		[DataContract]
		public class FileInfoListViewModel : ViewModelBase
		{
				/// <summary>
				/// アイテムコレクションクラスです。
				/// </summary>
				public class ItemCollection : ObservableCollection<FileInfoItemViewModel>
				{
				}
				
				/// <summary>
				/// 全項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[DataMember]
				public ItemCollection All
				{
						get { return _all; }
						set
						{
								// The check is by reference, so assigning the same instance again
								// raises no notification.
								if (_all != value) {
										_all = value;
										OnPropertyChanged("All");
								}
						}
				}
				[IgnoreDataMember]
				private ItemCollection _all;
				
				/// <summary>
				/// タイル数を制限した全項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[DataMember]
				public ItemCollection LimitAll
				{
						get { return _limitAll; }
						set
						{
								if (_limitAll != value) {
										_limitAll = value;
										OnPropertyChanged("LimitAll");
								}
						}
				}
				[IgnoreDataMember]
				private ItemCollection _limitAll;
				
				/// <summary>
				/// 画像項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[IgnoreDataMember]
				public ItemCollection Pictures
				{
						get { return _pictures; }
						set
						{
								if (_pictures != value) {
										_pictures = value;
										OnPropertyChanged("Pictures");
								}
						}
				}
				[IgnoreDataMember]
				ItemCollection _pictures;
				
				/// <summary>
				/// タイル数を制限した画像項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[IgnoreDataMember]
				public ItemCollection LimitPictures
				{
						get { return _limitPictures; }
						set
						{
								if (_limitPictures != value) {
										_limitPictures = value;
										OnPropertyChanged("LimitPictures");
								}
						}
				}
				[IgnoreDataMember]
				ItemCollection _limitPictures;
				
				/// <summary>
				/// 映像項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[IgnoreDataMember]
				public ItemCollection Videos
				{
						get { return _videos; }
						set
						{
								if (_videos != value) {
										_videos = value;
										OnPropertyChanged("Videos");
								}
						}
				}
				[IgnoreDataMember]
				private ItemCollection _videos;
				
				/// <summary>
				/// 音楽項目のアイテムコレクションを取得または設定します。
				/// </summary>
				[IgnoreDataMember]
				public ItemCollection Music
				{
						get { return _music; }
						set
						{
								if (_music != value) {
										_music = value;
										OnPropertyChanged("Music");
								}
						}
				}
				[IgnoreDataMember]
				private ItemCollection _music;
				
				/// <summary>
				/// フォルダのパスを取得または設定します。
				/// </summary>
				[DataMember]
				public string Path { get; set; }
				
				/// <summary>
				/// フォーカス位置のインデックスを取得または設定します。
				/// </summary>
				[DataMember]
				public int Index { get; set; }
				
				/// <summary>
				/// 拡張プロパティの設定有無を取得します。
				/// </summary>
				[IgnoreDataMember]
				public bool HasSubCollection { get; private set; }
				
				/// <summary>
				/// リストビューの垂直 スクロール オフセットを取得または設定します。
				/// </summary>
				[DataMember]
				public double VerticalOffsetList { get; set; }
				
				/// <summary>
				/// アイコンビューの垂直 スクロール オフセットを取得または設定します。
				/// </summary>
				[DataMember]
				public double VerticalOffsetIcon { get; set; }

				/// <summary>
				/// AllとLimitAllが異なるかどうかを示す値を取得します。
				/// </summary>
				[IgnoreDataMember]
				public bool OverLimitAll
				{
						get
						{
								if (_all == null || _limitAll == null) {
										return false;
								}
								// For example, 120 items with a limit of 100 gives counts of 120
								// and 100, so the result is true. If either list has not been
								// built, the result is false.
								return (_all.Count != _limitAll.Count);
						}
				}
				
				/// <summary>
				/// PicturesとLimitPicturesが異なるかどうかを示す値を取得します。
				/// </summary>
				[IgnoreDataMember]
				public bool OverLimitPictures
				{
						get
						{
								if (_pictures == null || _limitPictures == null) {
										return false;
								}
								return (_pictures.Count != _limitPictures.Count);
						}

				}
				
				/// <summary>
				/// 画像ファイルが含まれているかどうかを示す値を取得します。
				/// </summary>
				[IgnoreDataMember]
				public bool HasPictures
				{
						get
						{
								if (_pictures == null) {
										return false;
								}
								return (_pictures.Count > 0);
						}
				}
				
				/// <summary>
				/// 制限に達したことメッセージを表示したかどうかを示す値を取得または設定します。
				/// </summary>
				[DataMember]
				public bool DoneLimitMessageBox { get; set; }

				/// <summary>
				/// FileInfoListViewModel クラスの新しいインスタンスを初期化します。
				/// </summary>
				public FileInfoListViewModel()
				{
						// Only All is created here; the derived collections stay null until
						// SetSubCollection, so OverLimitAll, OverLimitPictures and HasPictures
						// return false until then.
						_all = new ItemCollection();
						HasSubCollection = false;
				}
				
				/// <summary>
				/// 拡張プロパティを設定します。
				/// </summary>
				/// <param name="isAllIcon">全ファイルのタイルを変更するかどうかを示す値</param>
				/// <param name="isThumbnail">画像のタイルをサムネールにするかどうかを示す値</param>
				/// <param name="enableIconCache">画像のIconキャッシュを有効にするかどうかを示す値</param>
				public void SetSubCollection(bool isAllIcon, bool isThumbnail, bool enableIconCache)
				{
						// 未生成のコレクションを生成する
						if (_limitAll == null) {
								// Existing collections are kept, not emptied, so calling this
								// again without ClearSubCollection adds every picture, video and
								// music item a second time. Fields are set directly, so no
								// PropertyChanged is raised for the new collections.
								_limitAll = new ItemCollection();
						}
						if (_pictures == null) {
								_pictures = new ItemCollection();
						}
						if (_limitPictures == null) {
								_limitPictures = new ItemCollection();
						}
						if (_videos == null) {
								_videos = new ItemCollection();
						}
						if (_music == null) {
								_music = new ItemCollection();
						}
						
						var dict = App.Model.Config.FileTypeList.TypeDictionary;
						int limit = App.Model.Config.SettingInfo.TileItemsLimit;

						foreach (FileInfoItemViewModel item in All) {
                    // With isAllIcon, each item whose type is in the dictionary gets that type's
                    // icon, except pictures when thumbnails are on, which keep their current icon.
                    if (isAllIcon && dict.ContainsKey(item.TypeId)) {
                        if ((!isThumbnail) || (item.TypeId != FileTypeItem.FileTypeId.Picture)) {
                            item.Icon = dict[item.TypeId].Icon;
                        }
								}

								// タイルを制限のアイテム数だけ設定
								if (LimitAll.Count < limit) {
										LimitAll.Add(item);
								}

								// 画像の動画類の拡張プロパティを設定
								if (item.TypeId == FileTypeId.Picture) {
										// With thumbnails on, a picture that has a thumbnail loses
										// its icon, and one without a thumbnail keeps its icon.
										if (isThumbnail && item.Thumbnail != null) {
                            item.Icon = null;
                        }
										Pictures.Add(item);
										// The cap counts pictures separately. With a limit of 100
										// and 150 pictures, Pictures holds 150 and LimitPictures
										// holds 100, and only those 100 get IsIconCache set.
										if (LimitPictures.Count < limit) {
												item.IsIconCache = enableIconCache;
												LimitPictures.Add(item);
										}
								} else if (item.TypeId == FileTypeId.Video) {
										Videos.Add(item);
								} else if (item.TypeId == FileTypeId.Music) {
										Music.Add(item);
								}
						}

						// Marks the derived collections as built, and ClearSubCollection resets
						// this flag.
						HasSubCollection = true;
				}
				
				/// <summary>
        /// 拡張プロパティをクリアします。
        /// </summary>
				public void ClearSubCollection()
				{
						// タイルキャッシュをクリアする。
						if (LimitPictures != null) {
								// Caching is turned off and cleared only for the capped pictures,
								// which are the ones that SetSubCollection gave IsIconCache.
								foreach (FileInfoItemViewModel item in LimitPictures) {
										item.IsIconCache = false;
										item.ClearIconCache();
								}
						}

						// The fields are nulled without PropertyChanged, and All is kept so
						// SetSubCollection can rebuild from it.
						_limitAll = null;
						_pictures = null;
						_limitPictures = null;
						_videos = null;
                    _music = null;

                    HasSubCollection = false;
                }
        }
}
