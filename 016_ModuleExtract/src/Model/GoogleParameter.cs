using System.Collections.Generic;
using Core.Google.Data.Models.user;
using Module.Base.Enums;
using Module.Extract.Enums;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using Service.Google.Model;

namespace Module.Extract.Model
{
    /// <summary>
    /// The Google backup function's state: the signed-in account, the backup chosen, what is
    /// selected and where it goes.
    /// </summary>
    public class GoogleParameter
    {
        public CloudLoginInfoModel CloudInfo { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public bool IsLogin { get; set; }

        /// <summary>
        /// Set by a page that is returned to, so it keeps what it showed.
        /// </summary>
        public bool isBack { get; set; }

        /// <summary>
        /// What is taken from the account; the module's Google function takes its WhatsApp
        /// backups.
        /// </summary>
        public ExtractDataType extractType { get; set; } = ExtractDataType.WhatsApp;

        public TransferType transferType { get; set; }

        public List<DataType> SelectTypeList { get; set; } = new List<DataType>();

        public Dictionary<DataCategory, List<object>> TransferData { get; set; } = new Dictionary<DataCategory, List<object>>();

        /// <summary>
        /// The WhatsApp backups found in the account's Drive.
        /// </summary>
        public List<InfoModel> WhatAppData { get; set; }

        public InfoModel CurrentGoogleBackup { get; set; }

        public SocialDetailModel socialDetailModel { get; set; }
    }
}
