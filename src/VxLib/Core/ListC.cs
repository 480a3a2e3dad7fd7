using System.Collections.Generic;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// A list whose clone holds clones of its items.
    /// </summary>
    public class ListC<T> : List<T> where T : ITypedCloneable<T>
    {
        public ListC()
        {
        }

        public ListC(int capacity)
            : base(capacity)
        {
        }

        /// <summary>Holds the values of the map.</summary>
        public ListC(Dictionary<T, T> map)
            : base(map.Values)
        {
        }

        public ListC<T> clone()
        {
            ListC<T> list = new ListC<T>(Count);
            foreach (T item in this)
                list.Add(item.clone());
            return list;
        }
    }
}
