/*
 * Turns a badge's JSON token into typed fields: HTML-decoded text, dates read in one fixed
 * invariant format, integer counts and progress fractions. The raw token is kept so ToJsonString
 * can write it back in compact form. A completed badge is forced to full progress after the
 * fractions are computed.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
	public class Badge
	{
		
		// Callback
		public event OnUserInput_SelectUserAction onStatusChange;
		
		// Data
		//------------------------------
		public string Name { get; set; }
		public string Image { get; set; }
		public string ImageCompleted { get; set; }
		public string Social { get; set; }
		public string Url { get; set; }
		public DateTime DateRelease { get; set; }
		public DateTime DateEnd { get; set; }
		public DateTime DateStarted { get; set; }
		public DateTime DateLastProgress { get; set; }
		public string Description { get; set; }
		public string DescriptionCompleted { get; set; }
		public int Id { get; set; }
		public int Goal { get; set; }
		public int Progress { get; set; }
		public int LastProgress { get; set; }
		public int Type { get; set; }
		public int NumCompleted { get; set; }
		public float PercentCompleted { get; set; }
		public float LastPercentCompleted { get; set; }
		public bool UserCompleted { get; set; }
		public bool EarnedParent { get; set; }
		
		/// <summary>
		/// Kept as given for ToJsonString; the parameterless constructor leaves it unset.
		/// </summary>
		protected JToken mRawData;
		
		// Constructor
		//------------------------------
		public Badge()
		{
		}
		
		public string ToJsonString(){
			return mRawData.ToString(Formatting.None);
		}
		public Badge (JToken aData)
		{
			
			mRawData = aData;
			
			// Text fields are HTML-decoded, so A &amp; B becomes A & B.
			Name = System.Web.HttpUtility.HtmlDecode((string)aData["badge_name"]);
			Url = (string)aData["badge_url"];
			Social = System.Web.HttpUtility.HtmlDecode((string)aData["badge_social"]);
			Image = System.Web.HttpUtility.HtmlDecode((string)aData["badge_image"]);
			ImageCompleted = System.Web.HttpUtility.HtmlDecode((string)aData["badge_image_completed"]);
			DateTime result;
			// On a format mismatch TryParseExact sets result to DateTime.MinValue, and that value
			// is stored.
			DateTime.TryParseExact((string)aData["badge_enddate"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
			DateEnd = result;
			DateTime.TryParseExact((string)aData["badge_user_startdate"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
			DateStarted = result;
			DateTime.TryParseExact((string)aData["badge_user_updated_date"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
			// Only this date is converted: its Kind is Unspecified, so ToLocalTime treats it as
			// UTC and shifts it by the local offset.
			DateLastProgress = result.ToLocalTime();

			Description = System.Web.HttpUtility.HtmlDecode((string)aData["badge_description"]);
			DescriptionCompleted = System.Web.HttpUtility.HtmlDecode((string)aData["badge_description_completed"]);

			
			// Counts arrive as strings and are read only when their key exists, staying 0
			// otherwise; Convert.ToInt32 throws on non-numeric text.
			if(aData["badge_numcompleted"] != null){
				NumCompleted = System.Convert.ToInt32((string)aData["badge_numcompleted"]);
			}
			if(aData["badge_progress"] != null){
				Progress = System.Convert.ToInt32((string)aData["badge_progress"]);
			}
			if(aData["badge_pre_progress"] != null){
				LastProgress = System.Convert.ToInt32((string)aData["badge_pre_progress"]);
			}
			if(aData["badge_type"] != null){
				Type = System.Convert.ToInt32((string)aData["badge_type"]);
			}
			if(aData["badge_goal"] != null){
				Goal = System.Convert.ToInt32((string)aData["badge_goal"]);
			}
			if(aData["badge_id"] != null){
				Id = System.Convert.ToInt32((string)aData["badge_id"]);
			}
			
			
			// Progress 3 with Goal 4 gives 0.75; a Goal of 0 leaves both fractions at 0.
			if(Goal != 0) PercentCompleted = ((float)Progress) / ((float)Goal);
			if(Goal != 0) LastPercentCompleted = ((float)LastProgress) / ((float)Goal);

			if(aData["badge_completed"] != null){
				// Convert.ToBoolean accepts only true or false, in any letter case.
				UserCompleted = System.Convert.ToBoolean((string)aData["badge_completed"]);
			}
			
			if(aData["badge_earnedparent"] != null){
				
				EarnedParent = System.Convert.ToBoolean((string)aData["badge_earnedparent"]);
			}
			
			// Completion overrides parsed progress, e.g. Progress 2 of Goal 5 becomes 5 of 5 at 1;
			// LastPercentCompleted keeps its computed value.
			if(UserCompleted){
				PercentCompleted = 1;
				Progress = Goal;
			}
			
		}
		
		
	}
}
