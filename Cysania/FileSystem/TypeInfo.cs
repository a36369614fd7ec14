/*
 * Holds a data type's ID, its column ID and column path, a description and a name, as a
 * serializable record of plain properties.
 */
using System;

namespace Cysania.FileSystem
{
    /// <summary> 
    /// 类实体 TypeInfo 的摘要说明。 
    /// </summary> 
    [Serializable]
    public class TypeInfo
    {
        private int _TypeID;
        /// <summary> 
        /// 资料类型ID。 
        /// </summary> 
        public int TypeID { 
            get { return this._TypeID; }
            set { this._TypeID = value; }
        }

        private int _TypeColumnID;
        /// <summary> 
        /// 资料类型栏目ID。 
        /// </summary> 
        public int TypeColumnID
        {
            get { return this._TypeColumnID; }
            set { this._TypeColumnID = value; }
        }

        private string _Path = null;
        /// <summary> 
        /// 资料栏目路径。 
        /// </summary> 
        public string Path
        {
            get { return this._Path; }
            // Only the form returned by CheckRepairPath is stored, so the getter gives back the
            // repaired value rather than what was assigned.
            set { this._Path = Cysania.FileSystem.Path.CheckRepairPath(value); }
        }
        /// <summary>
        /// Starts as an empty string, while Name and Path start null.
        /// </summary>
        private string _Description = "";
        /// <summary>
        /// 描述。
        /// </summary>
        public string Description 
        { 
            get { return _Description; }
            set { _Description = value; }
        }
        private string _Name;
        /// <summary>
        /// 名字。
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
