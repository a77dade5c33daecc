/*
 * Picks which bundled catalogue database to open from GameManager._instance.isPub and from whether
 * the app runs in the editor, and returns a DbAccess already connected to it. In the editor the
 * file in StreamingAssets is used directly. On a device the file in persistentDataPath is used,
 * and for the isPub database CopyDB first creates that file from the APK if it does not exist yet.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System.IO;
public class DbHelper : MonoBehaviour
{
    /// <summary>
    /// 创建数据库连接
    /// </summary>
    /// <returns></returns>
    public DbAccess DbConnection()
    {
        
        if (GameManager._instance.isPub)
        {
            if (Application.isEditor)
            {
                string dbPath = Application.streamingAssetsPath + @"/" + "AnimeList_pub.db";
                return new DbAccess("data source= " + dbPath);
            }
            else
            {
                string dbPath = Application.persistentDataPath + @"/" + "AnimeList_pub.db";
                CopyDB("AnimeList_pub.db");
                return new DbAccess("URI=file:" + dbPath);
            }
        }
        else
        {
            if (Application.isEditor)
            {
                string dbPath = Application.streamingAssetsPath + @"/" + "AnimeList.db";
                return new DbAccess("data source= " + dbPath);
            }
            else
            {
                string dbPath = Application.persistentDataPath + @"/" + "AnimeList.db";
                return new DbAccess("URI=file:" + dbPath);
            }
        }
        

    }

    static void CopyDB(string dbName)
    {

        string dbPath = Application.persistentDataPath + "/" + dbName;


        // Copying only when the file is missing keeps edits made on the device across restarts;
        // the loop blocks until WWW has read the whole file.
        if (!System.IO.File.Exists(dbPath))
        {
            WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + dbName);//在安卓中这里已经无法判断当前路径是否存在了。
            bool alwaysWait = true;
            while (alwaysWait)
            {
                if (www.isDone)
                {
                    System.IO.File.WriteAllBytes(dbPath, www.bytes);
                    alwaysWait = false;
                    break;
                }
            }


        }
    }
}
