/*
 * Describes what a list request asks for: a content or comment source, language, filters, page
 * size, custom URL and extra parameters. Each constructor fills a subset of these and sets
 * NumPerPage to 50. Each Add method sets one field and returns the same instance, so calls can be
 * chained. For example, new SortType(lang, SOURCE_CONTENT.POPULAR).AddNumPerPage(20) ends with
 * NumPerPage 20.
 */
using System.Collections.Generic;

namespace CydeRio.Core
{
    public class SortType
	{
		/// <summary>
		/// NONE is the default value 0. SourceComment holds it whenever a SOURCE_CONTENT
		/// constructor is used, and Source holds its own NONE in the reverse case.
		/// </summary>
		public enum SOURCE_COMMENTS
		{
			NONE,
			MYCOMMENTS,
			POPULAR,
			CUSTOM,
			PARENT,
			MOSTLIKED,
		}

		/// <summary>
		/// Members take implicit values from 0 upward in declaration order, so inserting or
		/// reordering members renumbers every later one.
		/// </summary>
		public enum SOURCE_CONTENT
		{
			NONE,
			COMMENTED,
			CLOSEST,
			BYTAG,
			BYACTION,
			BYACTION_COMPLETE,
			BYACTION_UNCOMPLETE,
			POPULAR,
			AUTHOR,
			SEARCH,
			CUSTOM,
			THREADED,
			LIVE,
			NOLOAD,
			PREFERREDTAGS,
			ONLYPREFERREDTAGS,
			POPULARITY,
			USERLIST,
			BYACTION_COMPLETE_TAGS,
			BYACTION_UNCOMPLETE_TAGS,
			CHILDRENOF,
			BYITERATOR
		}

		public string Lang           { get; set; }
		public SOURCE_CONTENT Source { get; set; }
		public SOURCE_COMMENTS SourceComment { get; set; }

		public string Buckets { get; set; }

		public string Tags { get; set; }

		public string Option { get; set; }

		public int NumPerPage { get; set; }

		public string Categories { get; set; }

		public string CustomURL { get; set; }

		public string Mutator { get; set; }

		public int ServerSort { get; set; }

		public Dictionary<string, string> Params { get; set; }

		public int ActionId { get; set; }

		/// <summary>
		/// The parameterless constructor leaves NumPerPage at 0 and every reference property null.
		/// </summary>
		public SortType()
		{
		}

		public SortType(string aLang, SOURCE_CONTENT aSource)
		{
			Lang = aLang;
			Source = aSource;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, int aActionId)
		{
			Lang = aLang;
			Source = aSource;
			ActionId = aActionId;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_COMMENTS aSource)
		{
			Lang = aLang;
			SourceComment = aSource;

			NumPerPage = 50;
		}

		/// <summary>
		/// The parent id is stored in ActionId, since there is no separate parent property.
		/// </summary>
		public SortType(string aLang, SOURCE_COMMENTS aSource, int aParentId)
		{
			Lang = aLang;
			SourceComment = aSource;
			ActionId = aParentId;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, string aMutator)
		{
			Lang = aLang;
			Source = aSource;
			Mutator = aMutator;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, int aActionId, string aCustomUrl)
		{
			Lang = aLang;
			Source = aSource;
			ActionId = aActionId;

			CustomURL = aCustomUrl;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, int aActionId, string aCustomUrl, Dictionary<string, string> aParams)
		{
			Lang = aLang;
			Source = aSource;
			ActionId = aActionId;
			Params = aParams;
			CustomURL = aCustomUrl;

			NumPerPage = 50;
		}

		/// <summary>
		/// Each Add method overwrites its property on this instance and returns it rather than a
		/// copy, so a SortType shared by several holders changes for all of them.
		/// </summary>
		public SortType AddMutator(string aMutator)
		{
			Mutator = aMutator;

			return this;
		}

		public SortType AddNumPerPage(int aNum)
		{
			NumPerPage = aNum;

			return this;
		}

		public SortType AddOption(string aOption)
		{
			Option = aOption;

			return this;
		}

		public SortType AddServerSort(int aSort)
		{
			ServerSort = aSort;

			return this;
		}

		public SortType AddCustomUrl(string aUrl)
		{
			CustomURL = aUrl;

			return this;
		}

		public SortType AddActionId(int aActionId)
		{
			ActionId = aActionId;

			return this;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, string aBuckets, string aTags)
		{
			Lang = aLang;
			Source = aSource;

			Buckets = aBuckets;
			Tags = aTags;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, string aBuckets, string aTags, int aActionId)
		{
			Lang = aLang;
			Source = aSource;

			Buckets = aBuckets;
			Tags = aTags;

			ActionId = aActionId;

			NumPerPage = 50;
		}

		public SortType(string aLang, SOURCE_CONTENT aSource, string aBuckets, string aTags, string aCustomUrl)
		{
			Lang = aLang;
			Source = aSource;

			Buckets = aBuckets;
			Tags = aTags;

			CustomURL = aCustomUrl;

			NumPerPage = 50;
		}
	}
}
