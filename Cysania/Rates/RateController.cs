/*
 * Reads and changes rating items for each path and the ratings recorded on documents, keeping both
 * in the shared cache. Rating item lists are cached by path and are cleared by a prefix pattern
 * after each create, update or delete. A document's ratings are cached by document ID, and that
 * one entry is dropped after each new rating. The calls that take a full path split it into parent
 * path and name and confirm the document exists before going to the provider.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Cysania.Caching;
using Cysania.Data;
using Cysania.FileSystem;
using Cysania.Resources;

namespace Cysania.Rates
{
    public class RateController
    {
        /// <summary>
        /// Unlike the type lists, the path goes into this key exactly as given, so "/a" and "/a/"
        /// are cached as separate entries.
        /// </summary>
        private const string _RateItemsCacheKey = "rateItems-path:{0}";
        /// <summary>
        /// The path is formatted into the regex escaped. The trailing group also matches
        /// descendant paths, so clearing "/a" clears "/ab" too.
        /// </summary>
        private const string _RemoveRateItemsCacheByPathPattern = "^rateItems-path:{0}(\\S*\\s*)*$";

        public static RateCollection GetRateItems(string path)
        {
            string cacheKey = string.Format(_RateItemsCacheKey, path);
            RateCollection rateCol = null;
            // A null from the cache counts as a miss; the loaded list is cached with no expiry
            // until a write clears it.
            rateCol = (RateCollection)DataCache.GetItem(cacheKey);
            if (rateCol == null)
            {
                rateCol = DataProvider.Instance().GetRateItems(path);
                DataCache.Insert(cacheKey, rateCol);
            }
            return rateCol;
        }

        public static Rate GetRate(string path, int rateItemID)
        {
            foreach (Rate rate in GetRateItems(path))
            {
                // A linear scan of the cached list; null when no item has the ID.
                if (rate.RateItemID == rateItemID)
                    return rate;
            }
            return null;
        }

        public static void CreateRateItem(string path, string rateName, int value)
        {
            DataProvider.Instance().CreateRateItem(path, rateName, value);
            // Cleared after the provider call, so a failed create leaves the cache as it was.
            RemoveCacheByPattern(path);
        }

        public static void UpdateRateItem(Rate rateItem)
        {
            DataProvider.Instance().UpdateRateItem(rateItem);
            // Cleared by the item's own Path, which must be the path its list was cached under.
            RemoveCacheByPattern(rateItem.Path);
        }

        public static void DeleteRateItem(Rate rateItem)
        {
            DataProvider.Instance().DeleteRateItem(rateItem.RateItemID);
            RemoveCacheByPattern(rateItem.Path);
        }

        public static void RedressalRate(int rateID, string documentFullPath)
        {
            string path = Path.GetParentPath(documentFullPath);
            string documentName = Path.GetPathName(documentFullPath);

            // The score comes from the rating item's Value; an unknown rateID makes GetRate return
            // null, and the next line then throws NullReferenceException.
            Rate rate = GetRate(path, rateID);
            RedressalRate(rateID, path, documentName, rate.Value);
        }

        /// <summary>
        /// 投票或评分的实现方法
        /// </summary>
        public static void RedressalRate(int rateID, string path, string documentName, int quality)
        {
            Document document = DocumentController.GetDocument(path,documentName);
            // Fails before anything is written when the document cannot be found.
            if (document == null)
            {
                //路径“{0}”不存在。
                string messege = Cysania.Resources.Exceptions.ResourceManager.GetString(
                    "Document_not_found",
                    System.Threading.Thread.CurrentThread.CurrentCulture);

                throw new DocumentNotFoundException(
                    string.Format(messege, path+documentName));
            }
            DataProvider.Instance().RedressalRate(rateID, path, documentName, quality);
            // Only this document's cached ratings are dropped; the rating item lists stay cached.
            RemoveDocumentRatesCache(document.DocumentID);
        }

        public static DocumentRateCollection GetDocumentRates(string documentFullPath)
        {
            string path = Path.GetParentPath(documentFullPath);
            string documentName = Path.GetPathName(documentFullPath);
            Document document = DocumentController.GetDocument(path,documentName);
            if (document == null)
            {
                //路径“{0}”不存在。
                string messege = Cysania.Resources.Exceptions.ResourceManager.GetString(
                    "Document_not_found",
                    System.Threading.Thread.CurrentThread.CurrentCulture);

                throw new DocumentNotFoundException(
                    string.Format(messege, path + documentName));
            }

            return GetDocumentRates(document.DocumentID);
        }

        private const string _DocumentRatesCacheKey = "documentRates-documentID:{0}";

        public static DocumentRateCollection GetDocumentRates(Guid documentID)
        {
            // Keyed by the document's Guid, so one document has one entry however its path is
            // written.
            string cacheKey = string.Format(_DocumentRatesCacheKey, documentID.ToString());
            DocumentRateCollection documentRates = null;

            documentRates = (DocumentRateCollection)DataCache.GetItem(cacheKey);
            if (documentRates == null)
            {
                documentRates = DataProvider.Instance().GetDocumentRates(documentID);
                DataCache.Insert(cacheKey, documentRates);
            }
            return documentRates;
        }

        internal static void RemoveDocumentRatesCache(Guid documentID)
        {
            string cacheKey = string.Format(_DocumentRatesCacheKey, documentID.ToString());
            DataCache.Remove(cacheKey);
        }

        internal static void RemoveCacheByPattern(string path)
        {
            // The ^ anchor and the descendant-matching tail are part of the constant;
            // RemoveByPattern ignores case, so paths that differ only in case are cleared too.
            string pattern = string.Format(_RemoveRateItemsCacheByPathPattern, System.Text.RegularExpressions.Regex.Escape(path));
            DataCache.RemoveByPattern(pattern);
        }

    }

}
