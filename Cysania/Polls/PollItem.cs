/*
 * Serializable poll option holding an integer ID, a title and an integer Value, each exposed
 * through a plain get/set property over its own private field, with no checks on the values
 * assigned.
 */
using System;

namespace Cysania.Polls
{
    [Serializable]
    public class PollItem
    {
        private int _PollItemID;
        private string _Title;
        private int _Value;
     

        /// <summary>
        /// 选项ID
        /// </summary>
        public int PollItemID
        {
            get { return _PollItemID; }
            set { _PollItemID = value; }
        }

        /// <summary> 
        /// 选项标题 
        /// </summary> 
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
