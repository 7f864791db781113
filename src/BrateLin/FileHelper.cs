/*
 * Reads and writes files in the app's personal folder, which PathToFile resolves, and hands
 * private files to other apps. The callback methods do their work synchronously and then call the
 * callback if it is not null. The share and open methods copy the file to Downloads/report.jpg,
 * build a URI that other apps can read, and start an intent. They catch and log any exception.
 * Each method that returns a Task returns one that has already completed, so the caller is not
 * told about a failure.
 */
using System;

using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Database;
using Android.Provider;
using Android.Media;

using Java.IO;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using Uri = Android.Net.Uri;

namespace BrateLin
{
    class FileHelper
	{
		public void Exists(string filename, Action<bool> completed)
		{
			bool exist = File.Exists(PathToFile(filename));

			if (completed != null)
			{
				completed(exist);
			}
		}

		public void WriteAllText(string filename, string text, Action completed)
		{
			File.WriteAllText(PathToFile(filename), text);

			if (completed != null)
			{
				completed();
			}
		}

		public void ReadAllText(string filename, Action<string> completed)
		{
			string data = File.ReadAllText(PathToFile(filename));

			if (completed != null)
			{
				completed(data);
			}
		}

		public void WriteAllBytes(string filename, byte[] bytes, Action completed)
		{
			File.WriteAllBytes(PathToFile(filename), bytes);

			if (completed != null)
			{
				completed();
			}
		}

		/// <summary>
		/// Every method resolves names here, relative to SpecialFolder.Personal.
		/// </summary>
		public string PathToFile(string filename)
		{
			return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);
		}

		/// <summary>
		/// Copies rather than moves: the private file stays, and the copy goes to the storage root
		/// under the same name, replacing any existing file. IO errors throw before a task is
		/// returned.
		/// </summary>
		public Task MoveToExternal(string fileNameOfPrivateFile)
		{
			byte[] bytes = File.ReadAllBytes(PathToFile(fileNameOfPrivateFile));

			File.WriteAllBytes(global::Android.OS.Environment.ExternalStorageDirectory.Path + "/" + fileNameOfPrivateFile, bytes);

			return Task.FromResult(true);
		}

        public Task SendFileIn3RdPartyApp(string fileNameofPrivateFile)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(PathToFile(fileNameofPrivateFile));

                // The copy always lands at the same path, so each call overwrites the file from
                // the previous call.
                string path = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).Path + "/report.jpg";

                File.WriteAllBytes(path, bytes);

                Java.IO.File file = new Java.IO.File(path);

                Android.Net.Uri uri = null;

                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.N)
                {
                    uri = FileProvider.GetUriForFile(MainActivity.INSTANCE, "com.cyderio.first5.fileprovider", file);
                }
                else
                {
                    uri = Uri.FromFile(file);
                }

                Intent sharingIntent = new Intent(Intent.ActionSend);

                sharingIntent.SetType("image/jpg");

                sharingIntent.PutExtra(Intent.ExtraStream, uri);
                // SetFlags replaces all flags; this one lets the receiving app read the content
                // URI.
                sharingIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
                
                // The chooser lets the user pick the receiving app each time.
                ProjectMainActivity.PINSTANCE.StartActivity(Intent.CreateChooser(sharingIntent, "Send..."));
            }
            catch (Exception e)
            {
                System.Console.WriteLine("FileHelper SendFileIn3rdPartApp 74 EXCEPTION: " + e.Message);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Same flow as the one-argument overload, with the message added as the share text.
        /// </summary>
        public Task SendFileIn3RdPartyApp(string fileNameofPrivateFile, string aMessage)
		{
			try
			{
				byte[] bytes = File.ReadAllBytes(PathToFile(fileNameofPrivateFile));

				string path = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).Path + "/report.jpg";

				File.WriteAllBytes(path, bytes);

				Java.IO.File file = new Java.IO.File(path);

				Android.Net.Uri uri = null;

				if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.N)
				{
					uri = FileProvider.GetUriForFile(MainActivity.INSTANCE, "com.cyderio.first5.fileprovider", file);
				}
				else
				{
					uri = Uri.FromFile(file);
				}

				Intent sharingIntent = new Intent(Intent.ActionSend);

				sharingIntent.SetType("image/jpg");

				sharingIntent.PutExtra(Intent.ExtraStream, uri);
				sharingIntent.PutExtra(Intent.ExtraText, aMessage);
				sharingIntent.SetFlags(ActivityFlags.GrantReadUriPermission);

				ProjectMainActivity.PINSTANCE.StartActivity(Intent.CreateChooser(sharingIntent, "Send..."));
			}
			catch (Exception e)
			{
				System.Console.WriteLine("FileHelper SendFileIn3RdPartyApp 127 EXCEPTION: " + e.Message);
			}

			return Task.FromResult(true);
		}

		public Task OpenFileIn3RdPartyApp(string fileNameofPrivateFile)
		{
			try
			{
				byte[] bytes = File.ReadAllBytes(PathToFile(fileNameofPrivateFile));

				string path = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).Path + "/report.jpg";

				File.WriteAllBytes(path, bytes);

				Java.IO.File file = new Java.IO.File(path);

				Android.Net.Uri uri = null;

				if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.N)
				{
					uri = FileProvider.GetUriForFile(MainActivity.INSTANCE, "com.cyderio.first5.fileprovider", file);
				}
				else
				{
					uri = Uri.FromFile(file);
				}

				// Views rather than shares the copy, so any image viewer can handle it.
				Intent intent = new Intent(Intent.ActionView);

				intent.SetDataAndType(uri, "image/*");
				intent.SetFlags(ActivityFlags.NewTask);
				// Added after SetFlags, which replaces all flags, so both NewTask and the read
				// grant are kept.
				intent.AddFlags(ActivityFlags.GrantReadUriPermission);

				ProjectMainActivity.PINSTANCE.StartActivity(intent);
			}
			catch (Exception e)
			{
				System.Console.WriteLine("FileHelper OpenFileIn3RdPartyApp 181 EXCEPTION: " + e.Message);
			}

			return Task.FromResult(true);
		}
	}
}
