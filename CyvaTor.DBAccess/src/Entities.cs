using System.Data.Common;
using System.Collections.Generic;
using System;
using System.Collections;

namespace CyvaTor.DBAccess
{
    #region Enumerator
    /// <summary>
    /// List Enumerator
    /// </summary>
    class Enumerator<T> : IEnumerator
    {
        /// <summary>
        /// _pos drives MoveNext against the given count, and MoveNext sets _current, which indexes
        /// the list.
        /// </summary>
        int _pos = 0;
        List<T> _list = new List<T>();
        int _current = 0;
        int _count = 0;

        /// <summary>
        /// init enumeration enumerator that implements IEnumerator
        /// which support enumerate on entitis list....
        /// </summary>
        /// <param name="list">list of entities </param>
        /// <param name="count">count of entities</param>
        public Enumerator(List<T> list, int count)
        {
            _list = list;
            _count = count;
        }

        /// <summary>
        /// return current value
        /// </summary>
        public object Current
        {
            get
            {
                object retValue = null;

                // Clamps reads past the end to the last element, so a count larger than the list
                // repeats the last item rather than throwing.
                if (_current >= _list.Count)
                    _current = _list.Count - 1;

                // Reading Current does not advance the index; only MoveNext does.
                if (_list.Count > 0)
                    retValue = _list[_current];

                return retValue;
            }
        }

        /// <summary>
        /// return true if position still inside list count
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // MoveNext returns true exactly _count times and compares against the given count, not
            // the list size. Example: a count of 3 gives true, true, true, then false.
            bool retValue = true;
            _current = _pos;
            if (_pos++ >= _count)
                retValue = false;
            return retValue;
        }

        //reset enumeration variables to zero
        public void Reset()
        {
            // Reset only rewinds; the list and the count are left as they are.
            _current = 0;
            _pos = 0;
        }
    }
    #endregion

    #region Paging
    /// <summary>
    /// Paging
    /// </summary>
    public class Paging
    {
        #region Members

        /// <summary>
        /// Filled from the first result set of a paging procedure; a default instance holds zeros.
        /// </summary>
        int _begin_rec;
        int _end_rec;
        int _total_rec;

        /// <summary>
        /// First record of the page
        /// </summary>
        public int BeginRec
        {
            get { return _begin_rec; }
            set { _begin_rec = value; }
        }

        /// <summary>
        /// Last record of the page
        /// </summary>
        public int EndRec
        {
            get { return _end_rec; }
            set { _end_rec = value; }
        }

        /// <summary>
        /// Total number of records
        /// </summary>
        public int TotalRec
        {
            get { return _total_rec; }
            set { _total_rec = value; }
        }

        /// <summary>
        /// initializing new instance of Paging
        /// </summary>
        public Paging()
        {
        }

        /// <summary>
        /// initializing new instance of Paging
        /// </summary>
        /// <param name="begin_rec"></param>
        /// <param name="end_rec"></param>
        /// <param name="total_rec"></param>
        public Paging(int begin_rec,int end_rec,int total_rec)
        {
            _begin_rec = begin_rec;
            _end_rec = end_rec;
            _total_rec = total_rec;
        }
        #endregion
    }
    #endregion

    #region DataSourceCollection
    /// <summary>
    /// entitiy list
    /// </summary>
    [Serializable]
    public class DataSourceCollection<T> : ICollection
    { 
       /// <summary>
        /// Get list of entites
       /// </summary>
        public List<T> List
        {
            // Returns the internal list itself, so changes made by callers show up in this
            // collection.
            get { return _list; }                      
        }
             
        /// <summary>
        /// get current paging information
        /// </summary>
        public Paging Paging
        {
            get { return _paging; }
        }

        /// <summary>
        /// Get count of entites in the collection
        /// </summary>
        public int Count
        {
            // This can be a total count from the database, not the number of items in List. With
            // paging it is the number of items on the page.
            get { return _count; }
        } 

        /// <summary>
        /// Get return message from DataBase store procedure "Select or List"
        /// </summary>
        public string ResultMessage
        {
            get { return _resultMessage; }
            internal set { _resultMessage = value; }
        }

        //Variables
        private int _count = 0;
        private List<T> _list = new List<T>();
        /// <summary>
        /// Without a paging result, this stays a Paging with all fields at zero.
        /// </summary>
        private Paging _paging =  new Paging();
        private string _resultMessage=string.Empty;
 
               
        #region Constructor
        /// <summary>
        /// initalizing new instance of DataSourceCollection
        /// </summary>
        public DataSourceCollection()
        {
         }
       
        /// <summary>
        /// initalizing new instance of DataSourceCollection
        /// </summary>
        /// <param name="list">list of entities</param>
        /// <param name="count">count of entities</param>
        public DataSourceCollection(List<T> list,int count)
        {
            _count = count;
            _list = list;
        }
        /// <summary>
        /// initalizing new instance of DataSourceCollection
        /// Mostly used by DataReader
        /// </summary>
        /// <param name="reader">sql data coming from database</param>
        public DataSourceCollection(DbDataReader reader)
        {
            // The reader is consumed through all of its result sets; closing it is left to the
            // caller.
            _list = Mapper.GetEntities<T>(reader, ref _count);
        }

        /// <summary>
        /// initalizing new instance of DataSourceCollection
        /// </summary>
        /// <param name="reader">sql data coming from database</param>
        /// <param name="message">the message return from datbase in store procedure</param>
        public DataSourceCollection(DbDataReader reader,string message)
        {
            _list = Mapper.GetEntities<T>(reader, ref _count);
            _resultMessage = message;
        }

        /// <summary>
        /// initalizing new instance of DataSourceCollection with paging func.
        /// </summary>
        /// <param name="reader">sql data coming from database</param>
        /// <param name="paging">paging fields(entity list index,entity list count)</param>
        /// <param name="message">the message return from datbase in store procedure</param>
        public DataSourceCollection(DbDataReader reader,Paging paging, string message)
        {
            // Paging is a class, so the passed instance is filled in place and is the same object
            // exposed by the Paging property.
            _list = Mapper.GetEntitiesPaging<T>(reader, ref paging);
            _count = _list.Count;
            _paging = paging;
            _resultMessage = message;
        }
       
        #endregion

        #region ICollection
        /// <summary>
        /// used for ICollection interface
        /// </summary>
        /// <param name="myArr"></param>
        /// <param name="index"></param>
        void ICollection.CopyTo(Array myArr, int index)
        {
            // Writes every list element starting at index; an array too short for this throws
            // partway through, after some elements are already copied.
            for (int i = 0; i < _list.Count; i++)
            {
                myArr.SetValue(_list[i], index);
                index++;
            }
        }

        /// <summary>
        /// used for ICollection interface
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get
            {
                // No locking is provided; SyncRoot returns this for callers that lock themselves.
                return false;
            }
        }

        /// <summary>
        /// used for ICollection interface
        /// </summary>
        object ICollection.SyncRoot
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// impliment enumerator
        /// over the entities stored in the list collection
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is limited by Count, not the list length, so a database total larger
            // than the list repeats the last item during enumeration.
            return new Enumerator<T>(_list, _count);
        }

        /// <summary>
        /// Slice this collection
        /// </summary>
        /// <param name="startIndex">the start index of slice in original collection</param>
        /// <param name="length">number of entties will be sliced depend on start index</param>
        /// <returns><see cref="DataSourceCollection{T}"/></returns>
        public DataSourceCollection<T> Slice(int startIndex, int length)
        {
            // Out-of-range indices are swallowed, so the result keeps whatever elements were added
            // before the first bad index.
            List<T> tmpList = new List<T>();
            try
            {
                // Example: with 10 items, Slice(8, 5) adds items 8 and 9, stops at index 10, and
                // returns 2 items.
                for (int i = startIndex, n = startIndex + length; i < n; i++)
                {
                    tmpList.Add(_list[i]);
                }
            }
            catch { }

            // The new collection takes its count from the items actually copied and has no paging
            // or message.
            return new DataSourceCollection<T>(tmpList,tmpList.Count);
        }

        /// <summary>
        /// Slice from startIndex
        /// </summary>
        /// <param name="startIndex">the start index of slice in original collection</param>
        /// <returns>DataSourceCollection</returns>
        public DataSourceCollection<T> Slice(int startIndex)
        {
            // Takes the rest of the list from startIndex; a start past the end gives a negative
            // length and an empty result.
            return Slice(startIndex, (_list.Count - startIndex));
        }
        #endregion

    }
    #endregion
}
