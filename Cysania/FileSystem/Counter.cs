/*
 * Counts document views in memory and reports view counts for date ranges, with caching.
 * AddViewCount adds to a static table keyed by path plus name. SaveQueue swaps that table out,
 * hands the snapshot to the data provider, and drops the cached counts for the saved documents so
 * later reads see the new totals. The ViewCounterType overload turns a period into a start and
 * end, then calls the date overload, which checks the cache before asking the data provider.
 */
using System;
using System.Web;
using Cysania.Caching;
using Cysania.Data;
using System.Collections;

namespace Cysania.FileSystem
{
	/// <summary>Counts document page views.</summary>
	public class Counter
	{
		/// <summary>Stores the page view count.</summary>
		private static Hashtable hits = new Hashtable();

		/// <summary>The cache key for getting document specific view count.</summary>
		private const string _DocumentViewCountCacheKey = "documentViewCount-path:{0}-name:{1}-startDate:{2}-endDate:{3}";

		/// <summary>The pattern for removing document specific view cache by path.</summary>
		private const string _RemoveDocumentViewCountCacheByPathPattern = "^documentViewCount-path:{0}-name:{1}-startDate:(\\S*\\s*)*$";


		/// <summary>Page View Count</summary>
		public static void AddViewCount(string path, string documentName)
		{
			// AddViewCount and ReQueue both take this lock, so a view added while SaveQueue takes
			// its snapshot lands either in the snapshot or in the next batch.
			lock (hits.SyncRoot)
			{
				// The key is a plain join: path "/a/" and name "doc" give "/a/doc", which
				// SaveQueue later splits back into "/a/" and "doc".
				string key = path + documentName;
				View view = (View)hits[key];
				if (view == null)
				{
					view = new View(documentName, path);
					hits.Add(key, view);
				}
				view.ViewCount++;
			}
		}

		/// <summary>Requeue Hits</summary>
		protected static Hashtable ReQueue()
		{
			Hashtable hashtable = null;
			lock (hits.SyncRoot)
			{
				hashtable = new Hashtable(hits);
				// The table is cleared under the same lock as the copy, so the next batch starts
				// at zero and each snapshot's counts are saved once.
				hits.Clear();
			}
			return hashtable;
		}

		/// <summary>Page View savequeue</summary>
		public static void SaveQueue()
		{
			if (hits.Count > 0)
			{
				Hashtable hashtable = ReQueue();
				DataProvider.Instance().SaveHits(hashtable);

				foreach (string key in hashtable.Keys)
				{
					string path = Cysania.FileSystem.Path.GetParentPath(key);
					string documentName = Cysania.FileSystem.Path.GetPathName(key);
					// The pattern accepts any start and end date, so every cached range for this
					// document is removed, not just one.
					string pattern = string.Format(_RemoveDocumentViewCountCacheByPathPattern, System.Text.RegularExpressions.Regex.Escape(path), System.Text.RegularExpressions.Regex.Escape(documentName));
					Cysania.Caching.DataCache.RemoveByPattern(pattern);
				}
			}
		}


		public static int GetViewCount(string path, string documentName, DateTime start, DateTime end)
		{
			Document document = DocumentController.GetDocument(path, documentName);

			// Each distinct path, name, start and end gets its own cache entry, so a document's
			// day count and week count are cached apart.
			string itemKey = string.Format(_DocumentViewCountCacheKey, path, documentName, start, end);
			int viewCount = 0;
			// The entry is read once, so one that expires meanwhile cannot be read as null.
			object cached = Cysania.Caching.DataCache.GetItem(itemKey);
			if (cached == null)
			{
				viewCount = DataProvider.Instance().GetViewCount(document.DocumentID, start, end);

				Cysania.Caching.DataCache.Insert(itemKey, viewCount);

				return viewCount;
			}
			else
			{
				viewCount = (int)cached;

				return viewCount;
			}
		}

		public static int GetViewCount(string path, string documentName, ViewCounterType type)
		{
			DateTime start, end;
			DayOfWeek dayOfWeek;

			start = DateTime.Now.Date;
			// End is one day after the current moment, so today's views fall inside every range.
			end = DateTime.Now.AddDays(1);

			if (type == ViewCounterType.Day)
			{
				start = DateTime.Now.Date;
			}
			else if (type == ViewCounterType.Week)
			{
				dayOfWeek = DateTime.Now.DayOfWeek;
				// Week ranges start on the Monday of the current week: Wednesday goes back 2 days
				// and Sunday back 6, while Monday falls to the last branch and stays on today.
				if (dayOfWeek == DayOfWeek.Friday)
				{
					start = DateTime.Now.Date.AddDays(-4);
				}
				else if (dayOfWeek == DayOfWeek.Saturday)
				{
					start = DateTime.Now.Date.AddDays(-5);
				}
				else if (dayOfWeek == DayOfWeek.Sunday)
				{
					start = DateTime.Now.Date.AddDays(-6);
				}
				else if (dayOfWeek == DayOfWeek.Thursday)
				{
					start = DateTime.Now.Date.AddDays(-3);
				}
				else if (dayOfWeek == DayOfWeek.Tuesday)
				{
					start = DateTime.Now.Date.AddDays(-1);
				}
				else if (dayOfWeek == DayOfWeek.Wednesday)
				{
					start = DateTime.Now.Date.AddDays(-2);
				}
				else
				{
					start = DateTime.Now.Date;
				}
			}
			else if (type == ViewCounterType.Month)
			{
				start = DateTime.Parse(DateTime.Now.Date.Year + "-" + DateTime.Now.Date.Month + "- 01");
			}
			else if (type == ViewCounterType.Quarter)
			{
				int month = DateTime.Now.Date.Month;

				// Quarters begin in months 1, 4, 7 and 10, so month 5 starts on April 1.
				if (month < 4)
				{
					start = DateTime.Parse(DateTime.Now.Date.Year + "- 01 - 01");
				}
				else if ((month > 3) && (month < 7))
				{
					start = DateTime.Parse(DateTime.Now.Date.Year + "- 04 - 01");
				}
				else if ((month > 6) && (month < 10))
				{
					start = DateTime.Parse(DateTime.Now.Date.Year + "- 07 - 01");
				}
				else if (month > 9)
				{
					start = DateTime.Parse(DateTime.Now.Date.Year + "- 10 - 01");
				}
			}
			else if (type == ViewCounterType.Year)
			{
				// The Year range starts on January 1 of the previous year, not the current one.
				start = DateTime.Parse((DateTime.Now.Date.Year - 1) + "- 01 - 01");
			}
			else if (type == ViewCounterType.Total)
			{
				start = DateTime.Parse("2000-01-01");
			}

			return GetViewCount(path, documentName, start, end);
		}
	}
}
