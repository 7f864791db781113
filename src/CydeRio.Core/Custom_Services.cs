/*
 * Adds app-specific calls to the base services: random content, journal entries, and adding,
 * updating and changing the status of commitments. Each call sends a string dictionary to
 * Config.APP_API_ROOT plus SPECIAL_API_LOCATION plus the endpoint file. It then checks the
 * answer's success field: the exact text "true" calls the completion callback, and anything else
 * passes the answer's message to the error callback. The constructor records the instance in
 * DINSTANCE.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.OS;
using Android.Content;
using Android.Views;
using BrateLin;

namespace CydeRio.Core
{
    public class Custom_Services : CydeRio_Services
    {
        /// <summary>
        /// Replaced by each new instance; Custom_App.CreateServices creates one during Init.
        /// </summary>
        public static Custom_Services DINSTANCE;

        public const string API_ADDCOMMITMENT = "api_commitment_add.php";
        public const string API_JOURNALADD = "api_journal_add.php";
        public const string API_UPDATECOMMITMENT = "api_commitment_update.php";
        public const string API_CHANGECOMMITMENTSTATUS = "api_commitment_changeStatus.php";
        public const string API_GETRANDOMCONTENT = "api_content_getRandom.php";

        /// <summary>
        /// Folder placed between APP_API_ROOT and the endpoint file names above.
        /// </summary>
        public const string SPECIAL_API_LOCATION = "cyderio_zalvalin/";

        /// <summary>
        /// Completion callback for ChangeCommitmentStatus; the commitment is null when the answer
        /// carries none.
        /// </summary>
        public delegate void OnCommitment(Commitment aCommitment);


        public Custom_Services(User aUser) : base(aUser)
        {
            DINSTANCE = this;
        }

        public virtual void GetRandomContent(string aTag, OnContent aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // A null tag is sent as an empty string.
            parameters.Add("tag", aTag ?? "");
            mApi.Request(Config.APP_API_ROOT + SPECIAL_API_LOCATION + API_GETRANDOMCONTENT, parameters, delegate (JToken response) {
                // success must be the exact string "true". A missing field or any other value
                // takes the error path, whose message may be null.
                if ((string)response["success"] == "true")
                {
                    Content content = null;
                    // A successful answer without a content object still completes, passing null.
                    if (response["content"] != null)
                    {
                        content = new Content(response["content"]);
                    }
                    aOnComplete(content);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            }, true); // a random answer: never from the cache
        }

        public virtual void ChangeCommitmentStatus(int aId, int aStatus, OnCommitment aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Ids and statuses are sent as decimal text, for example 42 as "42".
            parameters.Add("commitment_id", aId.ToString() ?? "");
            parameters.Add("commitment_status", aStatus.ToString() ?? "");
            mApi.Request(Config.APP_API_ROOT + SPECIAL_API_LOCATION + API_CHANGECOMMITMENTSTATUS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    Commitment commitment = null;
                    if (response["commitment"] != null)
                    {
                        // Commitment parses the ids from strings and decodes the description's
                        // HTML entities.
                        commitment = new Commitment(response["commitment"]);
                    }
                    aOnComplete(commitment);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void AddJournal(int aContent, int aType, string aDescription, OnRawReturn aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("journal_content", aContent.ToString() ?? "");
            parameters.Add("journal_type", aType.ToString() ?? "");
            // The description is sent exactly as given.
            parameters.Add("journal_description", aDescription);
            mApi.Request(Config.APP_API_ROOT + SPECIAL_API_LOCATION + API_JOURNALADD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    // The completion receives the whole answer token, not a parsed object.
                    aOnComplete(response);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void AddCommitment(int aContent, string aCommitment, OnRawReturn aOnComplete, OnError aOnError)
        {
            // The text is turned into bytes with the platform default encoding and read back as
            // UTF-8. Where the default is UTF-8, the text comes back unchanged.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(aCommitment);
            aCommitment = Encoding.UTF8.GetString(bytes);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContent.ToString() ?? "");
            parameters.Add("commitment_description", aCommitment);

            mApi.Request(Config.APP_API_ROOT + SPECIAL_API_LOCATION + API_ADDCOMMITMENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    aOnComplete(response);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void UpdateCommitment(int aId, string aCommitment, OnRawReturn aOnComplete, OnError aOnError)
        {
            // The same conversion as AddCommitment, applied before the update is sent.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(aCommitment);
            aCommitment = Encoding.UTF8.GetString(bytes);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("commitment_id", aId.ToString() ?? "");
            parameters.Add("commitment_description", aCommitment);

            // Same answer handling as AddCommitment: the whole answer on success, the message on
            // failure.
            mApi.Request(Config.APP_API_ROOT + SPECIAL_API_LOCATION + API_UPDATECOMMITMENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    aOnComplete(response);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }
    }
}
