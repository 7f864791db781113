/*
 * Holds a list page's saved state so it can be restored: last id, page, source, scroll values,
 * sort and loaded items. The constructors differ only in how many of these they fill in.
 */
using System;
using System.Collections.Generic;

namespace CydeRio.Core
{
    public class PageState
	{
		public string Id { get; set; }
		public int LastId { get; set; }
		public int LastPage  { get; set; }
		public float LastScroll { get; set; }
		public float LastScrollOffset { get; set; }
		public float LastSavedScroll { get; set; }
		public int LastSource { get; set; }

		public SortType LastSortType { get; set; }
		public SortType CurrentSort { get; set; }

		public List<Object> DataSet { get; set; }

		public PageState(string aId, int aLastId, int aLastPage, int aLastSource, float aScroll, List<Object> aDataSet){
			Id = aId;
			LastId = aLastId;
			LastPage = aLastPage;
			LastSource = aLastSource;
			LastScroll = aScroll;
			DataSet = aDataSet;
		}

		public PageState(string aId, int aLastId, int aLastPage, int aLastSource, float aScroll, List<Object> aDataSet, SortType aSortType){
			Id = aId;
			LastId = aLastId;
			LastPage = aLastPage;
			LastSource = aLastSource;
			LastScroll = aScroll;
			LastSortType = aSortType;
			DataSet = aDataSet;
		}

		public PageState(string aId, int aLastId, int aLastPage, int aLastSource, float aScroll, List<Object> aDataSet, SortType aSortType, float aScrollOffset){
			Id = aId;
			LastId = aLastId;
			LastPage = aLastPage;
			LastSource = aLastSource;
			LastScroll = aScroll;
			LastSortType = aSortType;
			LastScrollOffset = aScrollOffset;
			DataSet = aDataSet;
		}

		/// <summary>
		/// The id-only constructor calls Reset, so DataSet starts as an empty list. With the
		/// parameterless constructor it stays null.
		/// </summary>
		public PageState(string aId)
		{
			Id = aId;
			Reset();
		}

		public PageState()
		{
		}

		/// <summary>
		/// Reset clears the paging, scroll and source values and LastSortType, and gives DataSet a
		/// new list. LastScrollOffset, LastSavedScroll and CurrentSort keep their values.
		/// </summary>
		public void  Reset()
		{
			LastId = 0;
			LastPage = 0;
			LastScroll = 0;
			LastSource = 0;
			DataSet = new List<Object>();
			LastSortType = null;
		}
	}
}
