/*
 * Holds the NAS types as an observable collection, whose positions NasTypeConverter maps to and
 * from Ids, and a dictionary from type Id to item; both start empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WebAxsW.Models
{
    public class NasTypeList
    {
        /// <summary>
        /// NAS の種類の一覧を取得する
        /// </summary>
        public ItemCollection Collection { get; private set; }

        /// <summary>
        /// NAS の種類からアイテムを引くディクショナリを取得する
        /// </summary>
        public Dictionary<int, NasTypeItem> TypeDictionary { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NasTypeList()
        {
            this.Collection = new ItemCollection();
            this.TypeDictionary = new Dictionary<int, NasTypeItem>();
        }

        /// <summary>
        /// NAS のコレクションクラスを定義する
        /// </summary>
        public class ItemCollection : ObservableCollection<NasTypeItem>
        {
        }
    }
}
