/*
 * Finds or creates a SQLite database file in a cache directory and builds its connection string.
 * GetSqliteFile returns a usable path, copying a template from the application start directory
 * when the file is absent. GetSQLiteConnectionString picks its password by UserHistoryPwd, the
 * same flag GetSqliteFile reads, so set it before calling either.
 */
using System;
using System.IO;
using System.Data.SQLite;
using LandaTix.Code.Common;

namespace LandaTix.Code.Data
{
    public class BaseData
    {
        public virtual string GetSqliteFile(string template, string filename, string path = null)
        {
            try
            {
                string filePath;
                // A null or empty path falls back to Config.AccountCacheDir.
                if (string.IsNullOrEmpty(path))
                    filePath = Config.AccountCacheDir;
                else
                    filePath = path;
                bool b = !Directory.Exists(filePath);
                if (b)
                {
                    Directory.CreateDirectory(filePath);
                }
                // Plain concatenation with no separator, so the directory must end with one.
                string fileName = filePath + filename;
                FileAttributes attr;
                bool missing = !File.Exists(fileName);
                if (missing)
                {
                    string filePath2 = Config.AppStartPath;
                    string source = filePath2 + template;
                    File.Copy(source, fileName);
                    // For a newly copied file, SQLiteHelper.ResetPassword is given
                    // Config.HistoryPWD and the decrypted key, matching the password choice in
                    // GetSQLiteConnectionString.
                    bool flag8 = UserHistoryPwd;
                    if (flag8)
                    {
                        string text2 = Encryption.Decrypt(LandaTix.MiChatClient.內存数据(56804), Config.EncryptKey);
                        SQLiteHelper.ResetPassword(fileName, Config.HistoryPWD, text2);
                    }
                    return fileName;
                }
                bool exists = File.Exists(fileName);
                if (!exists)
                {
                    return null;
                }
                attr = File.GetAttributes(fileName);
                // Any attribute besides Normal, such as ReadOnly, is cleared before the path is
                // returned.
                bool norm = attr != FileAttributes.Normal;
                if (norm)
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }
                return fileName;
            }
            catch (Exception ex)
            {
                // All failures are logged and end in a null return.
                LogHelper.Log(LandaTix.MiChatClient.內存数据(56840) + ex.ToString());
            }
            return null;
        }

        public virtual string GetSQLiteConnectionString(string sqlitePath)
        {
            // The joined string goes through string.Format with the chosen password.
            string ret = LandaTix.MiChatClient.內存数据(10974) + sqlitePath + LandaTix.MiChatClient.內存数据(11002);
            bool flag = UserHistoryPwd;
            if (flag)
            {
                ret = string.Format(ret, Config.HistoryPWD);
            }
            else
            {
                ret = string.Format(ret, Encryption.Decrypt(LandaTix.MiChatClient.內存数据(56804), Config.EncryptKey));
            }
            return ret;
        }

        public BaseData()
        {
            // Defaults to an empty connection string, with UserHistoryPwd false so the decrypted
            // key is used.
            this._ConnectionString = string.Empty;
            this.UserHistoryPwd = false;
        }

        public string _ConnectionString;
        public bool UserHistoryPwd;
    }
}
