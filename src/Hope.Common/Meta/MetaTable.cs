using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Hope.Common.Meta
{
    /// <summary>
    /// A meta table: the rows of T, loaded once from Meta/&lt;T&gt;.json beside the program. Meta classes
    /// derive from MetaTable of themselves, so their own ItemList is the table.
    /// </summary>
    public class MetaTable<T>
    {
        private static List<T> _itemList;

        public static List<T> ItemList
        {
            get
            {
                if (_itemList == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "Meta", typeof(T).Name + ".json");
                    _itemList = JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path));
                }
                return _itemList;
            }
        }
    }
}
