/*
 * Builds a filterable, paged list of anime records read from the SQLite table Anime and shows each
 * record as an entry under comicList. Awake runs InitUI once to cache the filter panels and wire
 * their buttons. OnEnable runs InitFilter, which resets every condition to its default and loads
 * the first page. Every filter change follows the same path: store the chosen option text in
 * filterCondition, call DelComicEntry to clear the list and reset PageNum, then call
 * CreateComicEntry(CreatSQL()). CreatSQL builds queryString and counts its matches into
 * queryResultNum before CreateComicEntry needs that count for its first-page message.
 * ListPositionUpdate reuses the stored queryString to append further pages while the list scrolls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mono.Data.Sqlite;
using XCharts.Runtime;

using System.IO;

public class PageCController : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Set in Awake, so other scripts reach this page through it. If several instances wake, the
    /// last one to do so is kept.
    /// </summary>
    public static PageCController _instance;
    /// <summary>
    /// Awake runs before this object's OnEnable, so InitUI has filled filters and wired the buttons
    /// before InitFilter first uses them.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        InitUI();
    }

    #endregion

    #region Public只读

    // 待查询命令
    public string queryString = "";

    //单页查询条目数量
    [Header("单页加载条目")]
    public int singlePageLength = 10;

    #endregion
    #region Public可变

    ///<summary>
    ///FilterPanel对应数据
    ///0 -> 搜索关键词
    ///1 -> 观看进度
    ///2 -> 排列顺序
    ///3 -> 番剧类别
    ///4 -> 番剧标签
    ///5 -> 发布年份
    ///6 -> 开始年份
    ///</summary>
    private Transform[] filters = new Transform[7];

    //Filter连接
    public GameObject filter;

    //FilterOption连接
    public GameObject filterOption;

    //数据筛选 连接
    public GameObject filterOptionData;

    //番剧封面容器 连接
    public GameObject comicEntry;
    //番剧封面父子类 连接
    public GameObject comicList;

    //番剧外部详情
    public GameObject detailPage;

    //筛选条件
    public FilterCondition filterCondition;

    // Other
    [Header("滑动加载时机")]
    public float lodeLim = -1f;

    #endregion

    #region Private

    //Filter动画机
    private Animator animator;

    //Filter存在
    private bool filterIsShow;

    //当前查询结果总数
    public int queryResultNum;

    //已加载页数
    [Header("已加载页数")]
    public int PageNum;

    #endregion

    #region MonoBehaviour入口

    void Start()
    {
    }

    #endregion

    #region MonoBehaviour默认调用
    /// <summary>
    /// Runs each time the page is shown, so reopening it always starts from default filters and a
    /// fresh first page.
    /// </summary>
    void OnEnable()
    {
        // Resets the conditions, clears old entries and reloads page one.
        InitFilter();
    }
    #endregion

    #region UI初始化
    /// <summary>
    /// Wiring depends on a fixed prefab layout: filter child 0 is the search row, where child 2 is
    /// the InputField, child 3 is the show/hide button and child 4 is the clear button. Each later
    /// child of filter is an option panel whose options sit under
    /// GetChild(2).GetChild(0).GetChild(0).
    /// </summary>
    private void InitUI()
    {
        //配置Filter开关
        animator = filter.transform.GetComponent<Animator>();
        // Listeners are cleared before one is added, so each button keeps a single handler.
        filter.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
        filter.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(delegate
        {
            // filterIsShow remembers which animation played last. It starts false, so the first
            // click plays 筛选展开.
            if (filterIsShow)
            {
                animator.Play("筛选收起");
                filterIsShow = false;
            }
            else
            {
                animator.Play("筛选展开");
                filterIsShow = true;
            }
        });


        // Filter
        filters[0] = filter.transform.GetChild(0).GetChild(2); 
        // The loop starts at 1 because slot 0 already holds the search field. filter may have at
        // most seven children, since filters has only seven slots.
        for (int i = 1; i < filter.transform.childCount; i++)
        {
            filters[i] = filter.transform.GetChild(i).GetChild(2).GetChild(0).GetChild(0);
        }


        //创建番剧类型filter选项
        for (int i = 0; i < GameManager._instance.type.Length; i++)
        {
            // One option is created for each entry in GameManager type under filters[4]. This must
            // happen before the listener loop for filters[4] below, or the new options would get
            // no click handler.
            GameObject filterOption_Clone = GameObject.Instantiate(filterOption);
            // Setting parent keeps the world transform, which can change the local scale, so the
            // scale is reset to 1 right after.
            filterOption_Clone.transform.parent = filters[4];
            filterOption_Clone.transform.GetChild(0).GetComponent<Text>().text = GameManager._instance.type[i];
            filterOption_Clone.transform.localScale = new Vector3(1, 1, 1);
        }

        //搜索关键词
        filters[0].GetComponent<InputField>().onValueChanged.AddListener(delegate (string str)
        {
            // Fires on any text change, including the clear button below, so every edit reruns the
            // query with name_ as a substring match.
            filterCondition.name_ = filters[0].GetComponent<InputField>().text;
            DelComicEntry();
            CreateComicEntry(CreatSQL());
        });

        //搜索按钮
        filter.transform.GetChild(0).GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
        filter.transform.GetChild(0).GetChild(4).GetComponent<Button>().onClick.AddListener(delegate
        {
            // Emptying the text triggers the onValueChanged handler above, so the list reloads
            // without a keyword.
            filters[0].GetComponent<InputField>().text = "";
        });

        //观看状态_option按键
        for (int i = 0; i < filters[1].childCount; i++)
        {
            // The loop index is copied into temp so that each closure captures its own option
            // index instead of the shared loop variable.
            int temp = i;
            filters[1].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[1].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                // The clicked label is coloured and all others turn white. The label text becomes
                // the condition value, so labels must match the strings CreatSQL compares, such as
                // 全部 and 已看完.
                filters[1].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.darkRed;
                GrayOptions(1, temp);

                // The progress value also decides whether CreatSQL filters and sorts by EndDate or
                // by StartDate.
                filterCondition.progress_ = filters[1].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }

        //排列顺序
        for (int i = 0; i < filters[2].childCount; i++)
        {
            int temp = i;
            filters[2].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[2].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                filters[2].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.green;
                GrayOptions(2, temp);

                // The sort value must equal one of the case labels in CreatSQL's switch; any other
                // text adds no ORDER BY clause.
                filterCondition.sort_ = filters[2].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }

        //番剧类型
        for (int i = 0; i < filters[3].childCount; i++)
        {
            int temp = i;
            filters[3].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[3].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                filters[3].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.yellow;
                GrayOptions(3, temp);

                filterCondition.pattern_ = filters[3].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }

        //番剧标签
        for (int i = 0; i < filters[4].childCount; i++)
        {
            int temp = i;
            filters[4].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[4].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                filters[4].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.lightBlue;
                GrayOptions(4, temp);

                // tag_ is later matched as a substring of AnimeTag.
                filterCondition.tag_ = filters[4].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }
        //发行年份
        int year = int.Parse(System.DateTime.Now.ToString("yyyy"));

        // The 全部 option is built from filterOption and added before the years, so it becomes child
        // 0. InitFilter's default of index 0 therefore selects it.
        GameObject filterOptionYear_all = GameObject.Instantiate(filterOption);
        filterOptionYear_all.transform.parent = filters[5];
        filterOptionYear_all.transform.GetChild(0).GetComponent<Text>().text = "全部";
        filterOptionYear_all.transform.localScale = new Vector3(1, 1, 1);
        // One option is added for every year from the current year down to 2000 inclusive, which
        // is year − 2000 + 1 options after 全部.
        for (int i = year; i >= 2000; i--)
        {
            GameObject filterOptionYear_Clone = GameObject.Instantiate(filterOptionData);
            filterOptionYear_Clone.transform.parent = filters[5];
            filterOptionYear_Clone.transform.GetChild(0).GetComponent<Text>().text = i.ToString();
            filterOptionYear_Clone.transform.localScale = new Vector3(1, 1, 1);
        }

        //番剧年份
        GameObject filterOptionStart_all = GameObject.Instantiate(filterOption);
        filterOptionStart_all.transform.parent = filters[6];
        filterOptionStart_all.transform.GetChild(0).GetComponent<Text>().text = "全部";
        filterOptionStart_all.transform.localScale = new Vector3(1, 1, 1);
        // Start-year options only go down to 2020.
        for (int i = year; i >= 2020; i--)
        {
            GameObject filterOptionYear_Clone = GameObject.Instantiate(filterOptionData);
            filterOptionYear_Clone.transform.parent = filters[6];
            filterOptionYear_Clone.transform.GetChild(0).GetComponent<Text>().text = i.ToString();
            filterOptionYear_Clone.transform.localScale = new Vector3(1, 1, 1);
        }


        // Listeners are attached only after all year options exist, so every option created above
        // gets a handler.
        for (int i = 0; i < filters[5].childCount; i++)
        {
            int temp = i;
            filters[5].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[5].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                filters[5].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.purple;
                GrayOptions(5, temp);

                filterCondition.release_ = filters[5].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }
        for (int i = 0; i < filters[6].childCount; i++)
        {
            int temp = i;
            filters[6].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            filters[6].transform.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                filters[6].transform.GetChild(temp).GetChild(0).GetComponent<Text>().color = GameManager._instance.orange;
                GrayOptions(6, temp);

                filterCondition.start_ = filters[6].transform.GetChild(temp).GetChild(0).GetComponent<Text>().text;
                DelComicEntry();
                CreateComicEntry(CreatSQL());
            });
        }

        //返回顶部按钮
        transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
        {
            // comicList is the ScrollRect content, so its grandparent holds the ScrollRect. A
            // normalized position of 1 is the top.
            comicList.transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        });
    }

    //将UI恢复至默认状态
    private void InitFilter()
    {
        // Each condition is set to the text that child 0 of its panel is expected to show, and
        // child 0 is highlighted. The defaults and the first labels must therefore agree.
        comicList.transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        //搜索默认
        filterCondition.name_ = "";
        filters[0].GetComponent<InputField>().text = "";
        //观看状态默认
        filterCondition.progress_ = "正在看";
        filters[1].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.darkRed;
        GrayOptions(1, 0);
        //排列顺序默认
        filterCondition.sort_ = "观看时间";
        filters[2].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.green;
        GrayOptions(2, 0);
        //番剧类型默认
        filterCondition.pattern_ = "全部";
        filters[3].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.yellow;
        GrayOptions(3, 0);
        //番剧标签默认
        filterCondition.tag_ = "全部";
        filters[4].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.lightBlue;
        GrayOptions(4, 0);
        //发布年份默认
        filterCondition.release_ = "全部";
        filters[5].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.purple;
        GrayOptions(5, 0);
        //开始年份默认
        filterCondition.start_ = "全部";
        filters[6].transform.GetChild(0).GetChild(0).GetComponent<Text>().color = GameManager._instance.orange;
        GrayOptions(6, 0);

        //删除多余Entry
        DelComicEntry();

        //生成Entry容器
        CreateComicEntry(CreatSQL());
    }

    #endregion

    #region 创建数据列表
    //初始化查询语句
    public string CreatSQL()
    {
        // Every filter adds a clause. A 全部 choice adds a "!= '全部'" clause instead of nothing, so
        // every later clause can begin with "and". Under SQL rules a NULL column fails such a
        // comparison, so rows with NULL there are not returned.
        queryString = "SELECT * FROM Anime Where ";

        //观看状态
        if (filterCondition.progress_ == "全部")
        {
            queryString += "Progress != '全部' ";
        }
        else
        {
            // Single quotes are doubled, which is SQL literal escaping, so a value containing '
            // stays inside its string literal.
            queryString += "Progress = '" + filterCondition.progress_.Replace("'", "''") + "' ";
        }

        //番剧类型
        if (filterCondition.pattern_ == "全部")
        {
            queryString += "and Pattern != '全部' ";
        }
        else
        {
            queryString += "and Pattern = '" + filterCondition.pattern_.Replace("'", "''") + "' ";
        }

        //番剧标签
        if (filterCondition.tag_ == "全部")
        {
            queryString += "and AnimeTag != '全部' ";
        }
        else
        {
            // The tag is matched anywhere inside AnimeTag, because that column can hold several
            // tags separated by ';' (see the split in CreateComicEntry).
            queryString += "and AnimeTag like '%" + filterCondition.tag_.Replace("'", "''") + "%' ";
        }

        //番剧发布日
        if (filterCondition.release_ == "全部")
        {
            queryString += "and ReleaseDate != '全部' ";
        }
        else
        {
            // This is a prefix match, so a year option matches every yyyyMM ReleaseDate that
            // starts with that year.
            queryString += "and ReleaseDate like '" + filterCondition.release_.Replace("'", "''") + "%' ";
        }

        //番剧开始年
        if (filterCondition.progress_ == "已看完"){
            // For finished titles, the start-year filter applies to EndDate. For any other
            // progress it applies to StartDate, and the 观看时间 sort below makes the same choice.
            if (filterCondition.start_ == "全部")
            {
                queryString += "and EndDate != '全部' ";
            }
            else
            {
                queryString += "and EndDate like '" + filterCondition.start_.Replace("'", "''") + "%' ";
            }
        }else{
            if (filterCondition.start_ == "全部")
            {
                queryString += "and StartDate != '全部' ";
            }
            else
            {
                queryString += "and StartDate like '" + filterCondition.start_.Replace("'", "''") + "%' ";
            }
        }

        //搜索关键词
        if (filterCondition.name_.Length != 0)
        {
            // The keyword clause is added only when name_ is non-empty. The retry after counting
            // relies on the exact text "AnimeName like" written here.
            queryString += "and AnimeName like '%" + filterCondition.name_.Replace("'", "''") + "%' ";
        }

        //排序顺序
        switch (filterCondition.sort_)
        {

            case "观看时间":
                if (filterCondition.progress_ == "已看完"){
                    // The CASE gives key 1 to empty or NULL dates and 0 to the rest, so undated
                    // rows sort after dated ones, which are newest first.
                    queryString += " ORDER BY CASE WHEN EndDate is \"\" or EndDate is NULL then 1 else 0 end,EndDate DESC";
                }else{
                    queryString += " ORDER BY CASE WHEN StartDate is \"\" or StartDate is NULL then 1 else 0 end,StartDate DESC";
                }
                break;
            case "发布时间":
                queryString += " ORDER BY CASE WHEN ReleaseDate is \"\" or ReleaseDate is NULL then 1 else 0 end,ReleaseDate DESC";
                break;
            case "剧集":
                // Series is the only ascending sort. The other sorts put the latest or highest
                // first.
                queryString += " ORDER BY CASE WHEN Series is \"\" or Series is NULL then 1 else 0 end,Series ASC";
                break;
            case "评分":
                queryString += " ORDER BY CASE WHEN Score is \"\" or Score is NULL then 1 else 0 end,Score DESC";
                break;

        }

        // If a keyword search finds nothing, it is retried against Series by rewriting the clause.
        // The rewritten queryString is kept, so later scroll pages use it too.
        queryResultNum = GetComicNum(queryString);
        // 无搜索结果再次查询
        if(queryResultNum == 0 && filterCondition.name_.Length != 0){
            queryString = queryString.Replace("AnimeName like", "Series like");
            queryResultNum = GetComicNum(queryString);
        }

        return queryString;
    }

    //从sql语句加载数据库条目
    public void CreateComicEntry(string sqlQuery)
    {
        // 第一次加载提示
        if (PageNum == 0)
        {
            // PageNum is 0 only right after DelComicEntry, so the count message appears once per
            // new query, before the first page is fetched.
            if(queryResultNum != 0)
                GameManager._instance.WarningBar(
                    "共有" +
                    queryResultNum.ToString() +
                    "条记录");
            else
                GameManager._instance.WarningBar("当前查询条件下无记录");
        }      

        // 查询开始
        DbHelper dbHelper = new DbHelper();
        DbAccess db = dbHelper.DbConnection();

        SqliteDataReader dataReader;

        // The paging is added to the local copy only; queryString keeps no LIMIT. With
        // singlePageLength 10 and PageNum 2, OFFSET is 20 and rows 21–30 are read. PageNum is then
        // raised, so the next call reads the following page.
        sqlQuery += " LIMIT "+singlePageLength.ToString()+" OFFSET "+(PageNum*singlePageLength).ToString() ;
        PageNum++;

        dataReader = db.ExecuteQuery(sqlQuery);

        // 设置StarEntry
        while (dataReader.Read())
        {
            int AnimeID_DB = int.Parse(dataReader["AnimeID"].ToString());
            string AnimeName_DB = dataReader["AnimeName"].ToString();
            string Progress_DB = dataReader["Progress"].ToString();
            string AnimeTag_DB = dataReader["AnimeTag"].ToString();
            string Score_DB = dataReader["Score"].ToString();
            string ReleaseDate_DB = dataReader["ReleaseDate"].ToString();
            string Pattern_DB = dataReader["Pattern"].ToString();
            string Episode_DB = dataReader["Episode"].ToString();
            string StartDate_DB = dataReader["StartDate"].ToString();
            string EndDate_DB = dataReader["EndDate"].ToString();
            // Cover bytes are read as a blob; a non-blob value gives null here.
            byte[] Image_DB = dataReader["Image"] as byte[];



            // 创建映射
            GameObject animeEntry = GameObject.Instantiate(comicEntry);

            // AnimeList maps each ID to its newest entry object. Overwriting an existing key
            // avoids the duplicate-key exception Add would throw when a record is reloaded.
            if (GameManager._instance.AnimeList.ContainsKey(AnimeID_DB))
                GameManager._instance.AnimeList[AnimeID_DB] = animeEntry;
            else
                GameManager._instance.AnimeList.Add(AnimeID_DB, animeEntry);

            animeEntry.transform.parent = comicList.transform;
            // New entries go to the end, so they appear in query order after the permanent child 0
            // that DelComicEntry keeps.
            animeEntry.transform.SetSiblingIndex(comicList.transform.childCount - 1);
            animeEntry.transform.localScale = new Vector3(1, 1, 1);

            //番剧封面
            if (Image_DB != null && Image_DB.Length != 0)
            {
                // LoadImage decodes the stored PNG or JPG bytes into the texture, and the sprite
                // is cut from a 350×480 rect centred on its pivot.
                Texture2D texture = new Texture2D(350, 480);
                texture.LoadImage(Image_DB);
                animeEntry.transform.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, 350, 480), new Vector2(0.5f, 0.5f));
            }
            else
            {
                // With no cover, the sprite is cleared so no image is shown.
                animeEntry.transform.GetChild(0).GetComponent<Image>().sprite = null;
            }
            //番剧集数 or 番剧类型
            switch (Pattern_DB)
            {
                // In the 番剧 case an empty Episode hides the badge; otherwise the badge reads 全N集
                // when finished or 第N集 while watching. The badge's active state is left as the
                // prefab has it.
                case "番剧":
                    if (Episode_DB.Length == 0 || Episode_DB == "")
                    {
                        animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                    }
                    else if (Progress_DB == "已看完")
                    {
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "全" + Episode_DB + "集";
                    }
                    else
                    {
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "第" + Episode_DB + "集";
                    }
                    break;
                case "剧场版":
                    animeEntry.transform.GetChild(1).gameObject.SetActive(true);
                    animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = Pattern_DB;
                    break;
                case "Galgame":
                    animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                    break;
                case "视频解说":
                    animeEntry.transform.GetChild(1).gameObject.SetActive(false);
                    break;
                default:
                    animeEntry.transform.GetChild(1).gameObject.SetActive(true);
                    break;
            }

            //番剧名片
            animeEntry.transform.GetChild(2).GetComponent<Text>().text = AnimeName_DB;
            // Each entry is a fresh clone, so this listener is its only one; it copies the title
            // to the clipboard.
            animeEntry.transform.GetChild(2).GetChild(0).GetComponent<Button>().onClick.AddListener(delegate
            {
                CopyText(animeEntry.transform.GetChild(2).GetComponent<Text>());
            });

            //番剧类型
            animeEntry.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = Pattern_DB.Length == 0? "暂无类型":Pattern_DB;

            //番剧评分
            animeEntry.transform.GetChild(4).GetComponent<Text>().text = Score_DB.Length == 0? "未评分":Score_DB.Substring(0, Score_DB.Length - 1) + "." + Score_DB.Substring(Score_DB.Length-1,1) + "分";


            //番剧标签
            string[] tags = AnimeTag_DB.Split(';');
            animeEntry.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "";
            for (int j = 0; j < tags.Length; j++)
            {
                animeEntry.transform.GetChild(5).GetChild(0).GetComponent<Text>().text += tags[j]+ " ";
            }

            //番剧发布时间
            animeEntry.transform.GetChild(6).GetChild(0).GetComponent<Text>().text = ReleaseDate_DB.Length == 6 ? ReleaseDate_DB.Substring(0, 4) + "年" + ReleaseDate_DB.Substring(4, 2) + "月番" : "发布日期未知";

            //观看时间
            if (filterCondition.progress_ == "已看完")
            {
                animeEntry.transform.GetChild(7).GetComponent<Text>().text = "看完日期";
                animeEntry.transform.GetChild(7).GetChild(0).GetComponent<Text>().text = EndDate_DB.Length == 8 ? EndDate_DB.Substring(0, 4) + "年" + EndDate_DB.Substring(4, 2) + "月" + EndDate_DB.Substring(6, 2) + "日" : "看完日期未知";
            }
            else
            {
                animeEntry.transform.GetChild(7).GetComponent<Text>().text = "观看日期";
                animeEntry.transform.GetChild(7).GetChild(0).GetComponent<Text>().text = StartDate_DB.Length == 8 ? StartDate_DB.Substring(0, 4) + "年" + StartDate_DB.Substring(4, 2) + "月" + StartDate_DB.Substring(6, 2) + "日" : "观看日期未知";
            }


            // 番剧集数 +1
            float firstClickW = 0f;
            float secondClickW = 0f;
            animeEntry.transform.GetChild(8).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
            animeEntry.transform.GetChild(8).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate
            {
                secondClickW = Time.realtimeSinceStartup;
                if (secondClickW - firstClickW < 2f)
                {
                    // Progress_DB and Pattern_DB are the values read when the entry was loaded, so
                    // a change made elsewhere is not seen until the list reloads.
                    if (Pattern_DB == "番剧" && Progress_DB == "正在看")
                    {
                        int epi = 0;
                        
                        // An empty episode starts at 1 and the badge is shown. Otherwise the
                        // number is taken from the badge text by dropping its first and last
                        // character: 第12集 becomes 12, then 13.
                        if (Episode_DB.Length == 0 || Episode_DB == "")
                        {
                            Episode_DB = "1";
                            epi = int.Parse(Episode_DB);
                            animeEntry.transform.GetChild(1).gameObject.SetActive(true);
                            animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "第" + Episode_DB + "集";
                        }
                        else
                        {
                            string currentEpi = animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text;
                            currentEpi = currentEpi.Substring(1, currentEpi.Length - 1);
                            currentEpi = currentEpi.Substring(0, currentEpi.Length - 1);

                            Episode_DB = ((int.Parse(currentEpi) + 1).ToString());
                            epi = int.Parse(Episode_DB);
                        }
                        // Episode_DB is updated inside the closure, so later clicks on this entry
                        // continue from the new value. The UPDATE is sent through ExecuteQuery on
                        // a connection opened and closed just for this click.
                        string sql = "UPDATE Anime set Episode = "+epi.ToString()+" where AnimeID = " + AnimeID_DB.ToString();
                        animeEntry.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "第" + epi.ToString() + "集";

                        DbHelper dbHelper_ = new DbHelper();
                        DbAccess db_ = dbHelper_.DbConnection();
                        db_.ExecuteQuery(sql);
                        db_.CloseSqlConnection();
                        GameManager._instance.WarningBar("观看集数 += 1");

                    }
                    else
                    {
                        GameManager._instance.WarningBar("请检查番剧状态");
                    }

                }
                else
                {
                    firstClickW = secondClickW;
                    GameManager._instance.WarningBar("确认观看吗");
                }

            });

            // 详情页跳转
            animeEntry.transform.GetChild(9).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
            animeEntry.transform.GetChild(9).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate
            {
                // The ID is stored in GameManager before detailPage is activated, so it is already
                // in place when that page enables.
                GameManager._instance.animeID = AnimeID_DB;
                detailPage.SetActive(true);
            });
        }

        // The connection is closed only after all rows have been read into entries.
        db.CloseSqlConnection();
    }
    #endregion

    #region 滑动加载
    /// <summary>
    /// Receives the scroll position, where y is 1 at the top and 0 at the bottom. A new page is
    /// loaded when y drops below (−lodeLim)/(loaded + lodeLim) and the match count is at least the
    /// number loaded. With lodeLim −1, one page of 10 gives 1/9 ≈ 0.11.
    /// </summary>
    public void ListPositionUpdate(Vector2 position)
    {
        //滑动加载
        if (position.y <= (-lodeLim) / (PageNum * singlePageLength + lodeLim) && queryResultNum >= PageNum * singlePageLength)
        {
            CreateComicEntry(queryString);
        }
        // 返回顶部按钮
        if (position.y <= 1 - (4f / (PageNum * singlePageLength)) && PageNum > 1)
        {
            transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(false);
        }
    }
    #endregion

    #region 辅助函数
    //获取当前搜索条目数量
    public int GetComicNum(string sql)
    {
        // The query's SELECT * is swapped for SELECT COUNT(*) while its WHERE and ORDER BY are
        // kept. The single result row is read by its column name COUNT(*). If no row comes back,
        // the count stays 0.
        DbHelper dbHelper = new DbHelper();
        DbAccess db = dbHelper.DbConnection();

        SqliteDataReader dataReader;

        dataReader = db.ExecuteQuery(sql.Replace("SELECT * FROM", "SELECT COUNT(*) FROM"));
        int count = 0;

        while (dataReader.Read())
        {
            count = int.Parse(dataReader["COUNT(*)"].ToString());
        }
        db.CloseSqlConnection();

        //获取条目数量
        print("该条件下条目数量:" + count);
        return count;
    }

    //删除多余番剧条目
    public void DelComicEntry()
    {
        // PageNum is reset so the next CreateComicEntry starts at OFFSET 0 and shows the count
        // message. Entries are removed from the end until only child 0 remains.
        PageNum = 0;
        while (comicList.transform.childCount != 1)
        {
            //释放封面的贴图和Sprite
            GameManager._instance.DestroySprite(comicList.transform.GetChild(comicList.transform.childCount - 1).GetChild(0).GetComponent<Image>().sprite);
            // The cover sprite is passed to GameManager.DestroySprite before the entry goes.
            // DestroyImmediate drops childCount at once; a deferred Destroy would leave it
            // unchanged and the loop would not end.
            DestroyImmediate(comicList.transform.GetChild(comicList.transform.childCount - 1).gameObject);
        }
    }
    #endregion

    #region FIlter选项过滤 
    /// <summary>
    /// Whitens every option of panel filter except index id. The caller sets the selected option's
    /// colour itself.
    /// </summary>
    private void GrayOptions(int filter, int id)
    {

        for (int i = 0; i < filters[filter].childCount; i++)
        {
            if (i != id)
            {
                filters[filter].transform.GetChild(i).GetChild(0).GetComponent<Text>().color = GameManager._instance.white;
            }
        }
    }
    #endregion

    #region 复制文字

    /// <summary>
    /// The IMGUI TextEditor is used only as a helper: SelectAll followed by Copy places the text on
    /// the system clipboard.
    /// </summary>
    private void CopyText(Text textToCopy)
    {
        TextEditor textEditor = new TextEditor { text = textToCopy.text };
        textEditor.SelectAll();
        textEditor.Copy();
        GameManager._instance.WarningBar("已复制到剪切板");
    }
    #endregion

    #region 筛选条件
    /// <summary>
    /// Holds the text of the selected option for each filter panel, with name_ as the search
    /// keyword. filterCondition is a field of this struct type, so assigning its members through
    /// the field changes the stored value that CreatSQL reads.
    /// </summary>
    public struct FilterCondition
    {
        public string name_;
        public string progress_;
        public string sort_;
        public string pattern_;
        public string tag_;
        public string release_;
        public string start_;
    }
    #endregion

}
