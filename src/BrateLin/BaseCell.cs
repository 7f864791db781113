/*
 * Base for cell renderers, where each DrawCell overload fills a view from one kind of model. Every
 * member here does nothing or returns 0, so a subclass overrides only the models it draws and the
 * resource and view-type lookups it needs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using CydeRio.Core;

namespace BrateLin
{
	public class BaseCell
	{
		public BaseCell()
		{
		}

		public virtual void DrawCell(View aView, Content aContent)
		{

		}

		public virtual void DrawCell(View aView, UserActivity aHistory)
		{

		}

		public virtual void DrawCell(View aView, User aUser)
		{

		}

		public virtual void DrawCell(View aView, CydeRio.Core.Notification aNotification)
		{

		}

		public virtual void DrawCell(View aView, CHThread aThread)
		{

		}

		public virtual void DrawCell(View aView, Badge aThread)
		{

		}

		public virtual void DrawCell(View aView, UserList aList)
		{

		}

		/// <summary>
		/// Hook for releasing what a subclass holds; the base does nothing.
		/// </summary>
		public virtual void Destroy()
		{

		}

		public virtual int GetGroupResourceId(int aGroup)
		{
			return 0;
		}

		public virtual int GetChildResourceId(int aGroup, int aChild)
		{
			return 0;
		}

		public virtual int GetResourceId(int aViewType)
		{
			return 0;
		}

		public virtual int GetViewType(int aPosition)
		{
			return 0;
		}
	}
}
