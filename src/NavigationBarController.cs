/*
 * Drives a four-tab bottom bar. Each Btn_option method stores its tab number in optionID and calls
 * ChangeNavigationBar only when that number differs from the current one. ChangeNavigationBar then
 * restyles all four buttons and shows the matching page. Start selects tab 1, and Awake publishes
 * the component in the static _instance. Every switch also hides pages[4] and pages[5], so any tab
 * change closes those two pages. The arrays must hold at least 4 option elements, 8 sprites and 6
 * pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationBarController : MonoBehaviour
{
    /// <summary>
    /// The four tab buttons in order. Each needs an Image, and a first child with a Text, because
    /// both are recoloured on every switch.
    /// </summary>
    public GameObject[] optionsElement;
    /// <summary>
    /// Indexes 0 to 3 are the tab pages, shown one at a time; 4 and 5 are only ever hidden here.
    /// </summary>
    public GameObject[] pages;

    public GameObject upBarTitle;

    private Color notOn = new Color(1.0f, 1.0f, 1.0f, 1.0f);//未选择
    private Color isOn = new Color(0.0f, 0.8f, 1.0f, 1.0f);//被选择时的颜色

    /// <summary>
    /// The current tab, 1 to 4. It starts at 0, so the first Btn_optionA call from Start always
    /// passes the check and draws tab 1.
    /// </summary>
    int optionID;

    /// <summary>
    /// Sprites come in pairs per tab: for tab k, index 2(k-1) is the idle icon and 2(k-1)+1 the
    /// selected one. For example, tab 3 uses sprite 4 when idle and sprite 5 when selected.
    /// </summary>
    public Sprite[] optionsSprite;

    /// <summary>
    /// Set in Awake and null before then; if several instances wake, the last one overwrites it.
    /// </summary>
    public static NavigationBarController _instance;

    void Awake()
    {
        _instance=this;
    }

    void Start()
    {
        // Start runs after Awake, so _instance is already set when the home tab is first drawn.
        Btn_optionA();
    }

    public void Btn_optionA()
    {
        // Pressing the tab that is already active does nothing. In that case pages[4] and pages[5]
        // are not hidden either.
        if(optionID!=1)
        {
            optionID = 1;
            ChangeNavigationBar();
        }
    }
    public void Btn_optionB()
    {
        if(optionID!=2)
        {
            optionID = 2;
            ChangeNavigationBar();
        }
    }
    public void Btn_optionC()
    {
        if(optionID!=3)
        {
            optionID = 3;
            ChangeNavigationBar();
        }
    }
    public void Btn_optionD()
    {
        if(optionID!=4)
        {
            optionID = 4;
            ChangeNavigationBar();
        }
    }

    void ChangeNavigationBar()
    {
        // These two are hidden before the switch so that every real tab change closes them.
        pages[4].SetActive(false);
        pages[5].SetActive(false);
        // Each case sets the title, gives the chosen button and its label the highlight colour and
        // its selected sprite, gives the others idle sprites, and activates exactly one of pages 0
        // to 3. An optionID outside 1 to 4 matches no case, so only pages 4 and 5 would be hidden.
        switch (optionID)
        {
            //打开A界面
            case 1:
                upBarTitle.GetComponent<Text>().text = "追番主页";

                optionsElement[0].GetComponent<Image>().color = isOn;
                optionsElement[1].GetComponent<Image>().color = notOn;
                optionsElement[2].GetComponent<Image>().color = notOn;
                optionsElement[3].GetComponent<Image>().color = notOn;

                optionsElement[0].transform.GetChild(0).GetComponent<Text>().color = isOn;
                optionsElement[1].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[2].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[3].transform.GetChild(0).GetComponent<Text>().color = notOn;

                optionsElement[0].GetComponent<Image>().sprite=optionsSprite[1];
                optionsElement[1].GetComponent<Image>().sprite=optionsSprite[2];
                optionsElement[2].GetComponent<Image>().sprite=optionsSprite[4];
                optionsElement[3].GetComponent<Image>().sprite=optionsSprite[6];

                pages[0].SetActive(true);
                pages[1].SetActive(false);
                pages[2].SetActive(false);
                pages[3].SetActive(false);
            break;

            case 2:
                upBarTitle.GetComponent<Text>().text = "添加番剧";

                optionsElement[0].GetComponent<Image>().color = notOn;
                optionsElement[1].GetComponent<Image>().color = isOn;
                optionsElement[2].GetComponent<Image>().color = notOn;
                optionsElement[3].GetComponent<Image>().color = notOn;

                optionsElement[0].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[1].transform.GetChild(0).GetComponent<Text>().color = isOn;
                optionsElement[2].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[3].transform.GetChild(0).GetComponent<Text>().color = notOn;

                optionsElement[0].GetComponent<Image>().sprite=optionsSprite[0];
                optionsElement[1].GetComponent<Image>().sprite=optionsSprite[3];
                optionsElement[2].GetComponent<Image>().sprite=optionsSprite[4];
                optionsElement[3].GetComponent<Image>().sprite=optionsSprite[6];

                pages[0].SetActive(false);
                pages[1].SetActive(true);
                pages[2].SetActive(false);
                pages[3].SetActive(false);
            break;

            case 3:
                upBarTitle.GetComponent<Text>().text = "番剧列表";

                optionsElement[0].GetComponent<Image>().color = notOn;
                optionsElement[1].GetComponent<Image>().color = notOn;
                optionsElement[2].GetComponent<Image>().color = isOn;
                optionsElement[3].GetComponent<Image>().color = notOn;

                optionsElement[0].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[1].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[2].transform.GetChild(0).GetComponent<Text>().color = isOn;
                optionsElement[3].transform.GetChild(0).GetComponent<Text>().color = notOn;

                optionsElement[0].GetComponent<Image>().sprite=optionsSprite[0];
                optionsElement[1].GetComponent<Image>().sprite=optionsSprite[2];
                optionsElement[2].GetComponent<Image>().sprite=optionsSprite[5];
                optionsElement[3].GetComponent<Image>().sprite=optionsSprite[6];

                pages[0].SetActive(false);
                pages[1].SetActive(false);
                pages[2].SetActive(true);
                pages[3].SetActive(false);
            break;

            case 4:
                upBarTitle.GetComponent<Text>().text = "番剧图表";

                optionsElement[0].GetComponent<Image>().color = notOn;
                optionsElement[1].GetComponent<Image>().color = notOn;
                optionsElement[2].GetComponent<Image>().color = notOn;
                optionsElement[3].GetComponent<Image>().color = isOn;

                optionsElement[0].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[1].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[2].transform.GetChild(0).GetComponent<Text>().color = notOn;
                optionsElement[3].transform.GetChild(0).GetComponent<Text>().color = isOn;

                optionsElement[0].GetComponent<Image>().sprite=optionsSprite[0];
                optionsElement[1].GetComponent<Image>().sprite=optionsSprite[2];
                optionsElement[2].GetComponent<Image>().sprite=optionsSprite[4];
                optionsElement[3].GetComponent<Image>().sprite=optionsSprite[7];

                pages[0].SetActive(false);
                pages[1].SetActive(false);
                pages[2].SetActive(false);
                pages[3].SetActive(true);
            break;                          
        }
    }
}
