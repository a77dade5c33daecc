/*
 * Holds app-wide state reached through the static _instance, which Awake sets, so other scripts
 * can use it only after this object has woken. It keeps scene references, the genre tag list,
 * named colours and the isPub choice that DbHelper reads. It sets the system bar style once in
 * Start and shows a single warning pop-up under the canvas on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager _instance; 
    void Awake()
    {
        _instance = this;

    }

    public GameObject canvas;
    public GameObject warning;
    public GameObject[] Pages = new GameObject[6];

    public bool isPub;

    public int animeID = -1;
    public Dictionary<int, GameObject> AnimeList = new Dictionary<int, GameObject>();

    public string[] type = { "全部", "战斗", "机战", "战争", "冒险", "武侠", "魔法", "日常", "催泪", "恋爱", "萌系", "治愈", "后宫", "百合", "校园", "社团", "音乐", "运动", "偶像", "职场", "励志",
                            "穿越", "科幻", "奇幻", "转生", "神魔", "悬疑", "推理", "智斗", "搞笑", "黄色", "致郁", "恐怖", "血腥", "泡面"};

    [HideInInspector]
    public Color darkRed = new Color(0.93333334f, 0.4f, 0.33333334f);
    [HideInInspector]
    public Color green = new Color(0.5294118f, 0.8156863f, 0.12941177f);
    [HideInInspector]
    public Color yellow = new Color(0.8f, 0.6117647f, 0.015686275f);
    [HideInInspector]
    public Color lightBlue = new Color(0, 0.8f, 1);
    [HideInInspector]
    public Color purple = new Color(0.49411765f, 0.49411765f, 0.8156863f);
    [HideInInspector]
    public Color orange = new Color(1, 0.5686275f, 0);
    [HideInInspector]
    public Color white = new Color(1, 1, 1);
    // Start is called before the first frame update
    void Start()
    {
        ShowBars();
    }

    void ShowBars()
    {
        ApplicationChrome.navigationBarState = ApplicationChrome.States.TranslucentOverContent;

        ApplicationChrome.navigationBarColor = 0xffffff;

        // Make the top status bar translucent...
        ApplicationChrome.statusBarState = ApplicationChrome.States.TranslucentOverContent;

        ApplicationChrome.statusBarColor = 0xffffff;
    }

    public void WarningBar(string str)
    {

        // Objects tagged Warning are destroyed immediately, so earlier tagged pop-ups are gone
        // before the new one is made under the canvas's child at index 1.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Warning");
        foreach (GameObject obj in objs)
        {
            DestroyImmediate(obj);
        }

        GameObject go = Instantiate(warning);
        go.transform.parent = canvas.transform.GetChild(1);
        
        go.transform.GetChild(0).GetComponent<Text>().text = str;
        // Setting transform.parent keeps world position and scale, so scale is reset to 1 and x to
        // 0, keeping the current local y.
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = new Vector3(0, go.transform.localPosition.y,0);
    }

    public void DestroyWithTag(string tag)
    {
        // DestroyImmediate removes matches at once, so a search later in the same frame no longer
        // finds them.
        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject obj in objs)
        {
            DestroyImmediate(obj);
        }
    }

    //释放封面的Sprite及其贴图
    public void DestroySprite(Sprite sprite)
    {
        if (sprite != null)
        {
            Destroy(sprite.texture);
            Destroy(sprite);
        }
    }
}
