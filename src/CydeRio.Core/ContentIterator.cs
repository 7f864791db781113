/*
 * Turns one iterator record from the server into a typed object and lets the caller move that
 * iterator through service calls. Process reads string-encoded numbers and flags and builds nested
 * Content objects. SetPosition and Increment both wait for login first, then show the loading
 * panel and pass the same pair of callbacks to the service. A successful call updates the panel
 * and raises onStatusChange. A failed call shows the reason in the panel instead.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace CydeRio.Core {
    public class ContentIterator
    {
        /// <summary>
        /// JsonIgnore keeps the raw token out of Newtonsoft serialization. Process stores the most
        /// recent token handed to it here.
        /// </summary>
        [JsonIgnore]
        protected JToken mRawData;

        /// <summary>
        /// Raised only from Complete_Complete, so it fires only after a successful SetPosition or
        /// Increment, and the argument is always this instance.
        /// </summary>
        public event OnUserInput_SelectIteratorAction onStatusChange;
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public int ContentId { get; set; }
        public int Position { get; set; }
        public int Total { get; set; }
        public int State { get; set; }
        public ITERATOR_TYPE IteratorType { get; set; }
        public string LastStep { get;  set; }
        public string StartDate { get; set; }
        public bool Complete { get; set; }
        public bool Active { get; set; }
        public Content LinkedContent { get; set; }
        public Content CurrentContent { get; set; }

        public ContentIterator()
        {
        }

        public ContentIterator(JToken aData)
        {
            Process(aData);
        }

        /// <summary>
        /// Process can be called more than once. Numeric and bool fields are assigned only when
        /// their key exists, so a later partial payload keeps the earlier values. LastStep and
        /// StartDate are always overwritten and become null when their keys are missing.
        /// </summary>
        public void Process(JToken aData)
        {
            mRawData = aData;
            
            if (aData["iterator_id"] != null)
            {
                // A key holding JSON null passes the presence check and casts to a null string,
                // which Convert.ToInt32 turns into 0. A non-numeric string throws FormatException
                // and stops Process part way.
                Id = System.Convert.ToInt32((string)aData["iterator_id"]);
            }

            if (aData["iterator_owner_id"] != null)
            {
                OwnerId = System.Convert.ToInt32((string)aData["iterator_owner_id"]);
            }

            if (aData["iterator_position"] != null)
            {
                Position = System.Convert.ToInt32((string)aData["iterator_position"]);
            }

            if (aData["iterator_total"] != null)
            {
                Total = System.Convert.ToInt32((string)aData["iterator_total"]);
            }

            if (aData["iterator_state"] != null)
            {
                State = System.Convert.ToInt32((string)aData["iterator_state"]);
            }

            if (aData["iterator_type"] != null)
            {
                // The integer is cast to the enum without a range check, so a number with no named
                // member is stored as it is.
                IteratorType = (ITERATOR_TYPE)System.Convert.ToInt32((string)aData["iterator_type"]);
            }

            if (aData["iterator_content_id"] != null)
            {
                ContentId = System.Convert.ToInt32((string)aData["iterator_content_id"]);
            }
           
            LastStep = (string)aData["iterator_laststep"];
            StartDate = (string)aData["iterator_startdate"];

            if (aData["iterator_active"] != null)
            {
                // Convert.ToBoolean accepts only "true" or "false" text, in any case. Text such as
                // "1" throws FormatException.
                Active = System.Convert.ToBoolean((string)aData["iterator_active"]);
            }

            if (aData["iterator_complete"] != null)
            {
                Complete = System.Convert.ToBoolean((string)aData["iterator_complete"]);
            }

            // HasValues is false for an empty object or a scalar, so those leave CurrentContent
            // (and, below, LinkedContent) as they were.
            if (aData["current_content"] != null && aData["current_content"].HasValues)
            {
               CurrentContent = new Content(aData["current_content"]);
            }

            if (aData["content"] != null && aData["content"].HasValues)
            {
               LinkedContent = new Content(aData["content"]);
            }
        }

        #region Iterator methods

        /// <summary>
        /// Sets the position of the iterator.
        /// </summary>
        /// <param name="aPosition">A position.</param>
        public void SetPosition(int aPosition)
        {
            // When logged out, the request is deferred: after login the delegate calls SetPosition
            // again with the same position, which repeats the login check before it reaches the
            // service.
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn ())
            {
                CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.COMPLETING);
                CydeRio_Services.INSTANCE.SetIteratorPosition(this, aPosition, Complete_Complete, Complete_Error);
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(delegate()
                    {
                        SetPosition(aPosition);
                    });
            }
        }

        /// <summary>
        /// Increment the iterator.
        /// </summary>
        public void Increment()
        {
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.COMPLETING);
                // Increment and SetPosition pass the same two callbacks, so success and failure
                // are handled the same way for both operations.
                CydeRio_Services.INSTANCE.IncrementIterator(this, Complete_Complete, Complete_Error);
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(delegate()
                    {
                        Increment();
                    });
            }
        }



        #endregion

        #region On AsyncTask Complete/Error

        // Protected Methods
    
        protected void Complete_Complete(ContentIterator aIterator)
        {
            // The aIterator argument is not read. The event always receives this instance,
            // whatever object the service passes back.
            CydeRio_App.INSTANCE.ChangeLoadingPanel(Lang.LOADING_SUCCESS);
            CydeRio_App.INSTANCE.HideLoadingPanel(1000);

            if (onStatusChange != null)
            {
                onStatusChange(this);
            }
        }

        protected void Complete_Error(String aReason)
        {
            // A failure puts the reason text in the panel and hides it with the same 1000 argument
            // as success, but onStatusChange is not raised.
            CydeRio_App.INSTANCE.ChangeLoadingPanel(aReason);
            CydeRio_App.INSTANCE.HideLoadingPanel(1000);
        }
        #endregion
    }
}
