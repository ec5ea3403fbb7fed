using System;
using System.Collections.Generic;

namespace SqliteDAO.Interface
{
    /// <summary>
    /// A data kind read from an iPhone backup database: it is pointed at a backup folder (or at a
    /// restored database) and then queried.
    /// </summary>
    public interface IDataBase
    {
        bool InitNormalDataBase(string backupPath);

        bool InitDFUDataBase(Dictionary<DBTypeEnum, string> dictPath);

        bool QueryDataBaseData();

        bool GetSourceBackupInfo(Version sourceVersion, string sourcebackupPath);

        void CloneDataBaseTables();

        void MergeDadaBaseTables();
    }
}
