using System;
using System.Web;
using System.Resources;
using System.Threading;
using System.Collections.Generic;
using Cysania.Resources;

namespace Cysania.FileSystem
{
	public static class Path
	{
		/// <summary>
		/// Returns the last segment without slashes, for example "/a/b/" and "a/b" give "b"; the
		/// root returns "/".
		/// </summary>
		public static string GetPathName(string path)
		{
			if (path == "/")
			{
				return "/";
			}
			path = CheckRepairPath(path).Replace(GetParentPath(path), "");
			return path.TrimEnd('/');
		}

		/// <summary>
		/// Normalises the path first, so "/a/b" and "a/b/" both give "/a/".
		/// </summary>
		public static string GetParentPath(string path)
		{
			if (path == "/")
			{
				return "/";
			}
			path = CheckRepairPath(path);
			path = path.Substring(0, path.Length - 1);
			return (path.Substring(0, path.LastIndexOf('/')) + "/");
		}

		/// <exception cref="Cysania.FileSystem.PathNullityException"></exception>
		public static string CheckRepairPath(string path)
		{
			path = path.Trim();
			if (string.IsNullOrEmpty(path))
			{
				throw new PathNullityException(Cysania.Resources.Exceptions.ResourceManager.GetString("Path_is_null", Thread.CurrentThread.CurrentCulture));
			}
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			if (!path.EndsWith("/"))
			{
				path = path + "/";
			}
			// Collapses one level of doubled slashes; "///" becomes "//".
			return path.Replace("//", "/");
		}

		/// <summary>
		/// The root sits on top, so ToArray lists root first and the path itself last.
		/// </summary>
		public static Stack<string> GetParentPaths(string path)
		{
			Stack<string> stack = new Stack<string>();
			while (path != "/")
			{
				stack.Push(path);
				path = GetParentPath(path);
			}
			stack.Push("/");
			return stack;
		}

		public static string GetParentPath(string path, int level)
		{
			string[] pathArray = GetParentPaths(path).ToArray();

			// Index 0 is the root; returns null when level goes past the path itself.
			if (level > pathArray.Length - 1) return null;
			return pathArray[level];
		}
	}
}
