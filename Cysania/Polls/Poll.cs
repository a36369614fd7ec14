/*
 * Wraps a document as a poll, exposing its AllowMultiple property and caching its items per
 * document ID. Every item change and Delete clears that cache entry, so the next GetPollItems call
 * reloads from the data provider.
 */
using System;
using Cysania.Caching;
using Cysania.Data;
using Cysania.FileSystem;

namespace Cysania.Polls
{
	[Serializable()]
	public class Poll : DocumentBase
	{
		private const string _PollItemsCacheKey = "pollItems-documentID:{0}";

		public Poll()
		{
		}

		public Poll(string path, string pollName)
		{
			// Fields and custom property values are copied from the loaded document, so the poll
			// mirrors the stored one.
			Document document = DocumentController.GetDocument(path, pollName);
			Content = document.Content;
			CreationDate = document.CreationDate;
			DocumentID = document.DocumentID;
			Name = document.Name;
			Path = document.Path;
			Subject = document.Subject;
			UpdateDate = document.UpdateDate;
			UserName = document.UserName;
			SetPropertyValues(document.PropertyValues);
		}


		/// <summary>Gets whether allow multiple votes.</summary>
		public bool AllowMultipleVotes
		{
			get
			{
				return (bool)GetPropertyValue("AllowMultiple");
			}
			set
			{
				SetPropertyValue("AllowMultiple", value);
			}
		}


		/// <summary>Gets the Poll item collection</summary>
		public PollItemCollection GetPollItems()
		{
			// For example, document ID 42 gives the key "pollItems-documentID:42".
			string Key = string.Format(_PollItemsCacheKey, DocumentID.ToString());

			PollItemCollection pollItems = null;
			pollItems = (PollItemCollection)DataCache.GetItem(Key);
			if (pollItems == null)
			{
				// Items are loaded by Path and Name while the key uses DocumentID, so both must
				// refer to the same document.
				pollItems = DataProvider.Instance().GetPollResults(Path, Name);

				DataCache.Insert(Key, pollItems);
			}

			return pollItems;
		}

		/// <summary>CreatePollItem</summary>
		public void CreatePollItem(string pollChoice)
		{
			PollItem pollItem = new PollItem();
			pollItem.Title = pollChoice;
			// A new choice starts with a value of 0.
			pollItem.Value = 0;
			CreatePollItem(pollItem);
		}

		/// <summary>CreatePollItem</summary>
		public void CreatePollItem(PollItem pollItem)
		{
			DataProvider.Instance().CreatePollItem(pollItem, DocumentID);
			RemovePollItemsCache();
		}

		/// <summary>Updates a poll item.</summary>
		public void UpdatePollItem(PollItem pollItem)
		{
			DataProvider.Instance().UpdatePollItem(pollItem);
			RemovePollItemsCache();
		}

		/// <summary>Removes a poll item.</summary>
		public void DeletePollItem(int pollItemID)
		{
			DataProvider.Instance().DeletePollItem(pollItemID);
			RemovePollItemsCache();
		}

		public override void Delete()
		{
			// The cache is cleared after the base delete, so if that delete throws, the cached
			// items stay.
			base.Delete();
			RemovePollItemsCache();
		}

		internal void RemovePollItemsCache()
		{
			string Key = string.Format(_PollItemsCacheKey, DocumentID.ToString());
			DataCache.Remove(Key);
		}
	}
}
