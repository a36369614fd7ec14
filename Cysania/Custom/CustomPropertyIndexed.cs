/*
 * Holds four flags that say how a custom property's value goes into the search index. By default a
 * value is stored and indexed but not tokenized and has no term vector.
 */
using System;

namespace Cysania.Custom
{
    /// <summary>
    /// 如果自定义属性要编入索引，可以使用此属性
    /// </summary>
    [Serializable]
    public sealed class CustomPropertyIndexed
    {
        /// <summary>
        /// With these defaults a value can be found only as one whole term, because it is not split
        /// into words.
        /// </summary>
        private bool isStored = true;
        private bool isIndexed = true;
        private bool isTokenized = false;
        private bool isTermVectorStored=false;

        /// <summary>
        /// 是否存储
        /// </summary>
        public bool IsStored
        {
            get { return isStored; }
            set { isStored = value; }
        }

        /// <summary>
        /// 是否加入索引
        /// </summary>
        public bool IsIndexed
        {
            get { return isIndexed; }
            set 
            { 
                isIndexed = value; 
            }
        }

        /// <summary>
        /// 是否需要分词索引  
        /// </summary>
        public bool IsTokenized
        {
            get { return isTokenized; }
            set 
            { 
                isTokenized = value; 
            }
        }

        /// <summary>
        /// 是否存储词向量
        /// </summary>
        public bool IsTermVectorStored
        {
            get { return isTermVectorStored; }
            set { isTermVectorStored = value; }
        }
    }
}
