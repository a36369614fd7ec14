/*
 * Reads and changes the custom property controls attached to a column path, keeping each path's
 * controls in the shared data cache. Reads go through GetCustomPropertyControls, which fills the
 * cache from the data provider on a miss; the single-control lookup and Exists build on it.
 * Create, Delete and Update check existence with that read, write through the data provider, then
 * evict the path's cache entries so the next read reloads.
 */
using System;
using System.Threading;
using Cysania.Data;
using Cysania.Caching;
using Cysania.Resources;

namespace Cysania.Custom.CustomPropertyControl
{
    /// <summary>
    /// CustomPropertyControlController 的摘要说明。
    /// </summary>
    public sealed class CustomPropertyControlController
    {
        private const string Controls_CACHE_KEY = "GetCustomPropertyControls-Path:{0}";

        /// <summary>
        /// 获取当前路径下类型的所有属性
        /// </summary>
        /// <param name="path"></param>
		public static CustomPropertyControlCollection GetCustomPropertyControls(string path)
		{
			// There is one cache entry per path, and the path goes into the key unchanged, so
			// differently written paths get separate entries.
			string controlsKey = string.Format(Controls_CACHE_KEY, path);
			CustomPropertyControlCollection _Controls = null;
			//Look in the cache
			_Controls = (CustomPropertyControlCollection)DataCache.GetItem(controlsKey);

			if (_Controls == null)
			{
				//Retrieve from datastore
				_Controls = DataProvider.Instance().GetCustomPropertyControls(path);
				//Add to the Cache
				DataCache.Insert(controlsKey, _Controls);
			}
			return _Controls;
		}
        public static CustomPropertyControlInfo GetCustomPropertyControl(string path, int customPropertyID)
        {
            CustomPropertyControlCollection _Controls = GetCustomPropertyControls(path);
            // An empty collection returns null without using the indexer; otherwise the control is
            // looked up by custom property ID, and a null result counts as absent.
            if (_Controls.Count > 0)
            {
                return _Controls[customPropertyID];
            }
            return null;
        }

        public static bool Exists(string path, int customPropertyID)
        {
            if (GetCustomPropertyControl(path, customPropertyID) != null)
                return true;
            return false;
        }

        /// <summary>
        /// 指定路径的类型新增一个自定义属性
        /// </summary>
        /// <param name="control"></param>
        public static void CreateCustomPropertyControl(CustomPropertyControlInfo control)
        {
            // A control with the same path and custom property ID makes the create fail before
            // anything is written.
            if (Exists(control.Path, control.CustomPropertyID))
            {
                throw (new Exception(Exceptions.ResourceManager.GetString("CustomPropertyControlAlreadyExists", Thread.CurrentThread.CurrentCulture)));
            }
            DataProvider.Instance().AddCustomPropertyControl(control);
            RemoveCacheByPattern(control.Path);
        }

        public static void DeleteCustomPropertyControl(string path, int customPropertyID)
        {
            CustomPropertyControlInfo control = GetCustomPropertyControl(path, customPropertyID);
            if (control != null)
            {
                DeleteCustomPropertyControl(control);
            }
        }

        /// <summary>
        /// 删除指定栏目的类型定义中的一个属性
        /// </summary>
        /// <param name="control"></param>
        public static void DeleteCustomPropertyControl(CustomPropertyControlInfo control)
        {
            // A control not found at its path is ignored: nothing is deleted and the cache is
            // kept.
            if (Exists(control.Path, control.CustomPropertyID))
            {
                DataProvider.Instance().DeleteCustomPropertyControl(control.ID);
                RemoveCacheByPattern(control.Path);
            }
        }

        /// <summary>
        /// 更新指定栏目的类型定义中的一个属性
        /// </summary>
        /// <param name="control"></param>
        public static void UpdateCustomPropertyControl(CustomPropertyControlInfo control)
        {
            // As with delete, an update for a control not found at its path does nothing.
            if (Exists(control.Path, control.CustomPropertyID))
            {
                DataProvider.Instance().UpdateCustomPropertyControl(control);
                RemoveCacheByPattern(control.Path);
            }
        }

        internal static void RemoveCacheByPattern(string path)
		{
			// Anything may follow the escaped key prefix, so this evicts the entry for the path
			// and for every longer path starting with it; for "/a", the entries for "/a/b" and
			// "/ab" go too.
			string pattern = "^" + string.Format(Controls_CACHE_KEY, System.Text.RegularExpressions.Regex.Escape(path)) + "(\\S*\\s*)*$";
			Caching.DataCache.RemoveByPattern(pattern);
		}


    }
}
