/*
 * Plain serializable holder for one rating item as recorded on a document: the item's ID, its name
 * and the summed score, each kept in a field and exposed through get and set properties with no
 * checks.
 */
using System;

using Cysania.Custom;

namespace Cysania.Rates
{
    [Serializable]
    public class DocumentRate
    {
        private int _RateItemID;
        private string _RateName;
        private int _Quality;
        /// <summary>
        /// 选项ID
        /// </summary>
        public int RateItemID
        {
            get { return _RateItemID; }
            set { _RateItemID = value; }
        }

        /// <summary>
        /// 选项名称
        /// </summary>
        public string RateName
        {
            get { return _RateName; }
            set { _RateName = value; }
        }

        /// <summary>
        /// 总分值
        /// </summary>
        public int Quality
        {
            get { return _Quality; }
            set { _Quality = value; }
        }
    }

}
