/*
 * Holds the file types and resolves a file name to its type by the text after its last dot. Names
 * without a known extension get OtherItem. FolderItem and OtherItem are assigned from outside, and
 * the collection and both dictionaries start empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WebAxsW.Models
{
    public class FileTypeList
    {
        /// <summary>
        /// ファイルの種類の一覧を取得する
        /// </summary>
        public ItemCollection Collection { get; private set; }

        /// <summary>
        /// ファイルの種類を引くディクショナリを取得する
        /// </summary>
        public Dictionary<FileTypeItem.FileTypeId, FileTypeItem> TypeDictionary { get; private set; }

        /// <summary>
        /// ファイルの拡張子を引くディクショナリを取得する
        /// </summary>
        public Dictionary<String, FileTypeItem> ExtDictionary { get; private set; }

        /// <summary>
        /// フォルダのファイルの種類を取得または設定する
        /// </summary>
        public FileTypeItem FolderItem { get; set; }

        /// <summary>
        /// 関連付けされていないファイルの種類を取得または設定する
        /// </summary>
        public FileTypeItem OtherItem { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileTypeList()
        {
            this.Collection = new ItemCollection();
            this.TypeDictionary = new Dictionary<FileTypeItem.FileTypeId, FileTypeItem>();
            this.ExtDictionary = new Dictionary<string, FileTypeItem>();
        }

        /// <summary>
        /// 指定した名前の関連付けされているファイルの種類を取得する
        /// </summary>
        public FileTypeItem GetAssociationItem(String name)
        {
            // Example: "Report.Tar.GZ" splits into three parts and looks up "gz"; "README" gives
            // one part and returns OtherItem even if "readme" is a key. ExtDictionary keys must be
            // lower case, since the extension is lowercased before lookup.
            String[] nameParts = name.Split('.');
            String ext = nameParts[nameParts.Length - 1].ToLower();

            if (nameParts.Length > 1 && this.ExtDictionary.ContainsKey(ext) == true)
            {
                return this.ExtDictionary[ext];
            }

            return this.OtherItem;
        }

        /// <summary>
        /// ファイルの種類のコレクションクラスを定義する
        /// </summary>
        public class ItemCollection : ObservableCollection<FileTypeItem>
        {
        }
    }
}
