/*
 * Keeps three image slots for a wraparound picture carousel over FileInfoCount file entries. Each
 * slot holds a bitmap, its raw bytes and the index of the file it shows. CenterPictureIndex picks
 * the middle slot, and the left and right indexes wrap around the three slots. The data contract
 * saves only bytes, indexes and counts, and deserialization skips the constructor, so Restore must
 * run afterwards to recreate the bitmap array, the connection map and the decoded images.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using WebAxsW.Models;

namespace WebAxsW.ViewModels
{
    [DataContract()]
    public class PicturesViewModel : ViewModelBase
    {
        #region メンバ定義

        /// <summary>
        /// Always three slots. It is null after deserialization until Restore recreates it.
        /// </summary>
        [IgnoreDataMember()]
        BitmapImage[] _pictureImage;

        #endregion

        #region プロパティ

        [IgnoreDataMember()]
        public BitmapImage PictureImage1
        {
            get
            {
                return _pictureImage[0];
            }
            set
            {
                // Notification fires only when a different reference is assigned, so setting the
                // same bitmap again raises nothing.
                if (_pictureImage[0] != value)
                {
                    _pictureImage[0] = value;
                    OnPropertyChanged("PictureImage1");
                }
            }
        }

        [IgnoreDataMember()]
        public BitmapImage PictureImage2
        {
            get
            {
                return _pictureImage[1];
            }
            set
            {
                if (_pictureImage[1] != value)
                {
                    _pictureImage[1] = value;
                    OnPropertyChanged("PictureImage2");
                }
            }
        }

        [IgnoreDataMember()]
        public BitmapImage PictureImage3
        {
            get
            {
                return _pictureImage[2];
            }
            set
            {
                if (_pictureImage[2] != value)
                {
                    _pictureImage[2] = value;
                    OnPropertyChanged("PictureImage3");
                }
            }
        }

        /// <summary>
        /// Encoded bytes per slot, kept so that Restore can rebuild the bitmaps. A null entry
        /// leaves that slot's image unset.
        /// </summary>
        [DataMember()]
        public Byte[][] PictureData { get; set; }

        /// <summary>
        /// Keyed by file index, not slot index, so two slots showing the same file share one entry.
        /// </summary>
        [IgnoreDataMember()]
        public Dictionary<int, Connection> ConnInfo { get; private set; }

        /// <summary>
        /// The file shown by each slot, with -1 once Clear has emptied it.
        /// </summary>
        [DataMember()]
        public int[] FileInfoIndex { get; set; }

        [DataMember()]
        public int CenterPictureIndex { get; set; }

        /// <summary>
        /// Wraps forward: a center of 2 gives 0.
        /// </summary>
        [IgnoreDataMember()]
        public int RightPictureIndex
        {
            get
            {
                int rightPictureIndex = CenterPictureIndex + 1;
                if (rightPictureIndex >= _pictureImage.Length)
                {
                    rightPictureIndex = 0;
                }
                return rightPictureIndex;
            }
        }

        /// <summary>
        /// Wraps backward: a center of 0 gives 2.
        /// </summary>
        [IgnoreDataMember()]
        public int LeftPictureIndex
        {
            get
            {
                int leftPictureIndex = CenterPictureIndex - 1;
                if (leftPictureIndex < 0)
                {
                    leftPictureIndex = _pictureImage.Length - 1;
                }
                return leftPictureIndex;
            }
        }

        [DataMember()]
        public int FileInfoCount { get; set; }

        #endregion

        #region コンストラクタ

        public PicturesViewModel(int fileInfoCount)
        {
            FileInfoCount = fileInfoCount;
            _pictureImage = new BitmapImage[3];
            PictureData = new Byte[3][];
            ConnInfo = new Dictionary<int, Connection>();
            // The array starts as zeros, so every slot counts as showing file 0 until it is
            // assigned or cleared.
            FileInfoIndex = new int[3];
        }

        #endregion

        #region 保存状態からの復元
        public void Restore()
        {
            if (_pictureImage == null)
            {
                _pictureImage = new System.Windows.Media.Imaging.BitmapImage[3];
            }

            if (this.ConnInfo == null)
            {
                this.ConnInfo = new Dictionary<int, Connection>();
            }

            // Walks FileInfoIndex but reads PictureData at the same position, so both arrays must
            // have the same length (three from the constructor).
            for (int pictureIndex = 0; pictureIndex < FileInfoIndex.Length; pictureIndex++)
            {
                if (PictureData[pictureIndex] != null)
                {
                    MemoryStream ms = null;
                    // If decoding throws, the slot's bitmap stays unset while its bytes are kept.
                    // The stream is disposed on both paths.
                    try
                    {
                        ms = new MemoryStream(PictureData[pictureIndex]);
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.SetSource(ms);
                        SetPictureImage(pictureIndex, bitmap);
                        ms.Dispose();
                        ms = null;
                    }
                    catch (Exception)
                    {
                        if (ms != null)
                        {
                            ms.Dispose();
                        }
                    }
                }
            }
        }
        #endregion

        #region 画像の取得/設定
        /// <summary>
        /// Routes slot 0 to 2 through the named properties, so writes raise change notification.
        /// Any other index throws ArgumentOutOfRangeException.
        /// </summary>
        public BitmapImage GetPictureImage(int pictureIndex)
        {
            switch (pictureIndex)
            {
                case 0:
                    return PictureImage1;

                case 1:
                    return PictureImage2;

                case 2:
                    return PictureImage3;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        public void SetPictureImage(int pictureIndex, BitmapImage pictureImage)
        {
            switch (pictureIndex)
            {
                case 0:
                    PictureImage1 = pictureImage;
                    break;

                case 1:
                    PictureImage2 = pictureImage;
                    break;

                case 2:
                    PictureImage3 = pictureImage;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #region 指定位置の前後のファイル情報のインデックスの取得
        /// <summary>
        /// Wraps at the end: with 5 files, 4 gives 0. With a count of 0, this returns 0.
        /// </summary>
        public int GetNextFileInfoIndex(int fileInfoIndex)
        {
            fileInfoIndex++;
            if (fileInfoIndex >= FileInfoCount)
            {
                fileInfoIndex = 0;
            }
            return fileInfoIndex;
        }
        /// <summary>
        /// Wraps at the start: with 5 files, 0 gives 4. With a count of 0, this returns -1.
        /// </summary>
        public int GetBackFileInfoIndex(int fileInfoIndex)
        {
            fileInfoIndex--;
            if (fileInfoIndex < 0)
            {
                fileInfoIndex = FileInfoCount - 1;
            }
            return fileInfoIndex;
        }
        #endregion

        #region 指定位置のファイル情報を格納している画像のインデックスの配列の取得
        /// <summary>
        /// Returns null rather than an empty array when no slot shows the file, so callers must
        /// check for null.
        /// </summary>
        public int[] PictureIndexesOf(int fileInfoIndex)
        {
            List<int> picList = new List<int>();

            for (int pictureIndex = 0; pictureIndex < FileInfoIndex.Length; pictureIndex++)
            {
                if (FileInfoIndex[pictureIndex] == fileInfoIndex)
                {
                    picList.Add(pictureIndex);
                }
            }

            if (picList.Count == 0)
            {
                return null;
            }
            else
            {
                return picList.ToArray();
            }
        }
        #endregion

        #region 中央の画像が指定のファイル情報のインデックスか判定
        /// <summary>
        /// True only when the center slot itself holds the file. Another slot holding the same file
        /// does not count.
        /// </summary>
        public bool IsCenterPicture(int fileInfoIndex)
        {
            for (int pictureIndex = 0; pictureIndex < FileInfoIndex.Length; pictureIndex++)
            {
                if (FileInfoIndex[pictureIndex] == fileInfoIndex &&
                    CenterPictureIndex == pictureIndex)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 指定の画像のブロックのの初期化
        /// <summary>
        /// Resets one slot. The file's ConnInfo entry is dropped only when no other slot shows that
        /// file. For example, with slots [4, 4, 7], clearing slot 0 keeps entry 4, and clearing
        /// slot 1 afterwards removes it. A slot already at -1 skips the check entirely.
        /// </summary>
        public void Clear(int pictureIndex)
        {
            int fileInfoIndex = FileInfoIndex[pictureIndex];
            if (fileInfoIndex != -1)
            {
                bool isLast = true;
                for (int index = 0; index < FileInfoIndex.Length; index++)
                {
                    if (FileInfoIndex[index] == fileInfoIndex &&
                        index != pictureIndex)
                    {
                        isLast = false;
                    }
                }

                if (isLast && ConnInfo.ContainsKey(FileInfoIndex[pictureIndex]))
                {
                    ConnInfo.Remove(FileInfoIndex[pictureIndex]);
                }
            }

            // Marking the slot -1 happens after the sharing check, which skips this slot
            // explicitly, so the order is not what excludes it.
            FileInfoIndex[pictureIndex] = -1;
            PictureData[pictureIndex] = null;
            SetPictureImage(pictureIndex, null);
        }
        #endregion

        #region コネクション情報クラス
        /// <summary>
        /// Per-file request state stored in ConnInfo under the file's index. It only holds values:
        /// the command, a retry count, an error message, and cancel, connection and center-done
        /// flags.
        /// </summary>
        public class Connection
        {
            public bool IsConnection { get; set; }
            public bool IsCancel { get; set; }
            public NasConnectionCommand ConnectionCommand { get; set; }
            public int RetryCount { get; set; }
            public String ErrorMessage { get; set; }
            public bool DoneCenterPictureProc { get; set; }
        }
        #endregion
    }
}
