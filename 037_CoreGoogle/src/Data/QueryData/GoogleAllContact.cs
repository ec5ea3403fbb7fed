using System;
using System.Diagnostics;
using Core.Google.Data.Model.contact;
using Core.Google.Data.Tool.BaseTool;

namespace Core.Google.Data.QueryData
{
    /// <summary>
    /// Loads the contacts of the signed-in account; googleId is the token the sign-in gave
    /// (CloudLoginInfoModel.GoogleID).
    /// </summary>
    public class GoogleAllContact
    {
        private readonly string _googleId;

        public GoogleAllContact(string googleId)
        {
            _googleId = googleId;
        }

        public GoogleContactData Contact { get; private set; }

        public bool IsLoadComplete { get; private set; }

        public void InitData()
        {
            try
            {
                Contact = GoogleHttp.GetJson<GoogleContactData>(GoogleHosts.ContactsUrl + "?alt=json", _googleId) ?? new GoogleContactData();
                IsLoadComplete = true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning("load google contacts failed: " + e.Message);
            }
        }
    }
}
