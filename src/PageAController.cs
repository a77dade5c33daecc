/*
 * Fills a scroll list with one entry for each row of the Anime table whose Progress is "正在看",
 * newest StartDate first. OnEnable clears the list and then rebuilds it from the query. Each entry
 * is laid out from the database row and given two buttons: one adds an episode after two clicks,
 * and the other opens the detail page. The ID-to-entry dictionary, the selected anime ID, warning
 * messages and sprite disposal all live on GameManager._instance. A new database connection is
 * opened for each query and closed once that query has been read.
 */
using UnityEngine;
using UnityEngine.UI;
using Mono.Data.Sqlite;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine.Events;

public class PageAController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the instance only after this object has loaded.
    /// </summary>
    public static PageAController _instance;
    //添加条目挂载的ScrollView
    public GameObject comicEntry;
    /// <summary>
    /// Content object of the ScrollView; each new entry becomes its child, and DelComicEntry
    /// empties it.
    /// </summary>
    public GameObject comicList;
    public GameObject detailPage;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        _instance = this;
    }
    //查询的sql
    string selectSQL = "SELECT * FROM Anime Where Progress = '正在看' ORDER by StartDate DESC";
    //界面被激活时查询表，创建指定数目的条目
    private void OnEnable()
    {
        // Clearing before rebuilding keeps entries from piling up when the page is enabled again.
        DelComicEntry();
        CreateComicEntry(selectSQL);
    }
    //根据sql创建表项
    public void CreateComicEntry(string sqlQuery)
    {
        DbHelper dbHelper = new DbHelper();
        DbAccess sql = dbHelper.DbConnection();

        // The reader is read to the end before the connection is closed at the bottom of this
        // method.
        SqliteDataReader sqReader = sql.ExecuteQuery(sqlQuery);
        while (sqReader.Read())
        {
            /** 创建表项 **/
            GameObject animeEntry = Instantiate(comicEntry);
            //把父对象赋值给预设表项
            animeEntry.transform.parent = comicList.transform;
            //将预设位置移动到子物体列表最后
            animeEntry.transform.SetSiblingIndex(comicList.transform.childCount - 1);
            //将表项一些信息进行赋值
            animeEntry.transform.localScale = new Vector3(1, 1, 1);

            /** 查询数据 **/
            int AnimeID_DB = int.Parse(sqReader["AnimeID"].ToString());

            // AnimeList maps each ID to the entry created most recently, so a rebuild replaces the
            // stale GameObject rather than adding a duplicate key.
            if (GameManager._instance.AnimeList.ContainsKey(AnimeID_DB))
            {
                //如果包含这个ID就进行赋值
                GameManager._instance.AnimeList[AnimeID_DB] = animeEntry;
            }
            else
                //如果不包含就创建
                GameManager._instance.AnimeList.Add(AnimeID_DB, animeEntry);

            /** 将数据赋值给表项 **/
            //将图片的Sprite进行赋值
            string AnimeName_DB = sqReader["AnimeName"].ToString();
            string Progress_DB = sqReader["Progress"].ToString();
            string AnimeTag_DB = sqReader["AnimeTag"].ToString();
            string Score_DB = sqReader["Score"].ToString();
            string ReleaseDate_DB = sqReader["ReleaseDate"].ToString();
            string Pattern_DB = sqReader["Pattern"].ToString();
            string Episode_DB = sqReader["Episode"].ToString();
            string StartDate_DB = sqReader["StartDate"].ToString();
            string EndDate_DB = sqReader["EndDate"].ToString();
            // An empty or missing blob leaves the cover sprite null.
            byte[] Byte_Image = sqReader["Image"] as byte[];
            //创建图片
            if (Byte_Image == null || Byte_Image.Length == 0)
            {
                animeEntry.transform.GetChild(0).GetComponent<Image>().sprite = null;
            }
            else
            {
                // LoadImage resizes the texture to the decoded image, which is why the rect below
                // uses cover.width and cover.height instead of 350x480.
                Texture2D cover = new Texture2D(350, 480);
                cover.LoadImage(Byte_Image);
                animeEntry.transform.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(cover, new Rect(0, 0, cover.width, cover.height), new Vector2(0.5f, 0.5f));
            }
            //处理集数或剧场版
            if (Pattern_DB != "番剧")
            {
                // Only "剧场版" writes its name into the badge; "Galgame" and "视频解说" hide it, and any
                // other type keeps the badge shown with the prefab's text.
                animeEntry.transform.GetChild(1).gameObject.SetActive(true);
                switch (Pattern_DB)
                {
                    case "剧场版":
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = Pattern_DB;
                        break;
                    case "Galgame":
                        animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                        break;
                    case "视频解说":
                        animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                // For series with no episode count the badge is hidden; the +1 button shows it
                // again when it sets the first episode.
                if (Episode_DB.Length == 0 || Episode_DB == "")
                {
                    animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    // A finished series shows the total ("全12集"), while one still in progress
                    // shows the current episode ("第12集").
                    if (Progress_DB == "已看完")
                    {
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text
                            = "全" + Episode_DB + "集";
                    }
                    else
                    {
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text
                            = "第" + Episode_DB + "集";
                    }
                }
            }
            //处理番名
            animeEntry.transform.GetChild(2).GetComponent<Text>().text = AnimeName_DB;
            //复制番名
            animeEntry.transform.GetChild(2).GetChild(0).GetComponent<Button>().onClick
                .AddListener(delegate ()
                {
                    // The copy button reads the label text at click time, not the name captured
                    // here.
                    CopyText(animeEntry.transform.GetChild(2).GetComponent<Text>());
                });
            //处理番类型
            animeEntry.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = Pattern_DB.Length == 0 ? "暂无类型" : Pattern_DB;
            //处理分数
            animeEntry.transform.GetChild(4).GetComponent<Text>().text
                = Score_DB.Length == 0 ? "未评分" : Score_DB.Substring(0, Score_DB.Length - 1) + "." + Score_DB.Substring(Score_DB.Length - 1, 1) + "分";

            //动画的分类以“;”分隔
            string[] tags = AnimeTag_DB.Split(';');
            //处理番剧标签
            animeEntry.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "";
            // Tags are joined with spaces, e.g. "A;B" becomes "A B " with a trailing space.
            for (int j = 0; j < tags.Length; j++)
            {
                animeEntry.transform.GetChild(5).GetChild(0).GetComponent<Text>().text += tags[j] + " ";
            }

            //处理番剧发布日期
            animeEntry.transform.GetChild(6).GetChild(0).GetComponent<Text>().text
                            = ReleaseDate_DB.Length != 6 ? "发布日期未知" : ReleaseDate_DB.Substring(0, 4) + "年" + ReleaseDate_DB.Substring(4, 2) + "月番";

            //观看日期
            animeEntry.transform.GetChild(7).GetComponent<Text>().text = "观看日期";
            // Only an 8-character StartDate is formatted, e.g. "20210415" becomes "2021年04月15日";
            // ReleaseDate above needs exactly 6 characters, e.g. "202104" becomes "2021年04月番".
            animeEntry.transform.GetChild(7).GetChild(0).GetComponent<Text>().text
                            = StartDate_DB.Length != 8 ? "观看日期未知" : StartDate_DB.Substring(0, 4) + "年" + StartDate_DB.Substring(4, 2) + "月" + StartDate_DB.Substring(6, 2) + "日";

            //修改进度 + 1
            float firstClickW = 0;
            // These timestamps and Episode_DB are declared inside the loop, so each entry's click
            // handler keeps its own copies.
            float secondClickW = 0;

            // Removing the old listeners before adding a new one keeps a button from firing the
            // handler more than once.
            animeEntry.transform.GetChild(8).GetChild(2).GetComponent<Button>().onClick
                .RemoveAllListeners();
            //此方法先删除所有事件，然后再添加，防止出现重复调用事件的问题
            animeEntry.transform.GetChild(8).GetChild(2).GetComponent<Button>().onClick
                .AddListener(delegate ()
                {
                    secondClickW = Time.realtimeSinceStartup;
                    // A click counts as confirmed only if it comes within 2 seconds of the
                    // previous unconfirmed click; otherwise that click is stored as the new start
                    // and the user is asked to confirm.
                    if (secondClickW - firstClickW < 2.0f)
                    {
                        // Only a series still being watched can be advanced.
                        if (Pattern_DB == "番剧" && Progress_DB == "正在看")
                        {
                            int num = 0;
                            if (Episode_DB.Length == 0 || Episode_DB == "")
                            {
                                // With no episode recorded yet, the first confirmed click sets the
                                // count to 1 and does not add to it.
                                Episode_DB = "1";
                                num = int.Parse(Episode_DB);
                                animeEntry.transform.GetChild(1).gameObject.SetActive(true);
                                animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text
                                = "第" + Episode_DB + "集";
                            }
                            else
                            {
                                // The current count is parsed back from the label, e.g. "第12集"
                                // becomes "12集" after the first Substring and "12" after the
                                // second, giving 13.
                                string nowEps = animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text;
                                nowEps = nowEps.Substring(1, nowEps.Length - 1);
                                nowEps = nowEps.Substring(0, nowEps.Length - 1);
                                Episode_DB = (int.Parse(nowEps) + 1).ToString();
                                num = int.Parse(Episode_DB);
                            }
                            // The new count is written to both the database and the label, so the
                            // next click starts from the updated value.
                            string SQL_Incre = "UPDATE Anime set Episode = " + num.ToString() + " where AnimeID = " + AnimeID_DB.ToString();

                            animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text
                                            = "第" + num.ToString() + "集";

                            DbHelper dbHelper_New = new DbHelper();
                            DbAccess sql_New = dbHelper_New.DbConnection();
                            // The UPDATE goes through ExecuteQuery on its own connection, which is
                            // closed right after.
                            sql_New.ExecuteQuery(SQL_Incre);
                            sql_New.CloseSqlConnection();
                            GameManager._instance.WarningBar("观看集数 += 1");
                        }
                        else
                        {
                            // Shown for finished entries or types other than "番剧".
                            GameManager._instance.WarningBar("请检查番剧状态");
                        }
                    }
                    else
                    {
                        firstClickW = secondClickW;
                        GameManager._instance.WarningBar("确认观看吗");
                    }

                });
            animeEntry.transform.GetChild(9).GetChild(2).GetComponent<Button>().onClick
                .RemoveAllListeners();
            //添加事件呼出详细界面
            animeEntry.transform.GetChild(9).GetChild(2).GetComponent<Button>().onClick
                .AddListener(delegate ()
                {
                    //赋值ID给全局变量
                    GameManager._instance.animeID = AnimeID_DB;
                    // The detail page reads GameManager._instance.animeID, so the ID is set before
                    // the page is activated.
                    detailPage.SetActive(true);
                });
        }
        // Closed only after every row has been read.
        sql.CloseSqlConnection();
    }
    //删除列表中的所有条目
    public void DelComicEntry()
    {
        // Entries are removed from the last child backwards until none are left.
        while (comicList.transform.childCount != 0)
        {
            //释放封面的贴图和Sprite
            GameManager._instance.DestroySprite(comicList.transform.GetChild(comicList.transform.childCount - 1).GetChild(0).GetComponent<Image>().sprite);
            // DestroyImmediate lowers childCount at once; a deferred Destroy would leave the count
            // unchanged and the loop would never end.
            DestroyImmediate(comicList.transform.GetChild(comicList.transform.childCount - 1).gameObject);
        }
    }
    //复制番名
    void CopyText(Text textToCopy)
    {
        // Unity's TextEditor is used only to put the selected text on the system clipboard.
        TextEditor editor = new TextEditor();
        editor.text = textToCopy.text;
        editor.SelectAll();
        editor.Copy();
        GameManager._instance.WarningBar("已复制到剪切板");
    }
}
