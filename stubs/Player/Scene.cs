/*
 * Part of the player that stands in for the Unity host (see README): it builds in code the app's
 * one scene that the Unity editor would hold, with every object the scripts of src/ look up, in
 * the child order their GetChild chains use, and every inspector field set. Art is blank.
 */
using UnityEngine;
using UnityEngine.UI;

internal class Scene
{
    internal GameObject manager, canvas, prefabs;
    internal ScrollRect listScroll;

    static readonly Color White = new Color(1, 1, 1);
    static readonly Color Grey = new Color(0.6f, 0.6f, 0.6f);
    static readonly Color Red = new Color(0.93333334f, 0.4f, 0.33333334f);
    static readonly Color Yellow = new Color(0.8f, 0.6117647f, 0.015686275f);

    internal Scene(bool isPub, bool toJpg)
    {
        prefabs = new GameObject("Prefabs");
        GameObject entry = ComicEntry();
        GameObject option = Option("FilterOption", prefabs, "");
        GameObject yearOption = Option("YearOption", prefabs, "");

        manager = new GameObject("GameManager");
        canvas = new GameObject("Canvas");
        GameObject pages = Node("Pages", canvas);
        Node("Notices", canvas);
        Text title = Label("Title", Node("TopBar", canvas), "", White);
        GameObject navBar = Node("NavBar", canvas);

        GameObject home = Node("Home", pages);
        GameObject add = Node("Add", pages);
        GameObject list = Node("List", pages);
        GameObject chart = Node("Chart", pages);
        GameObject detail = Node("Detail", pages);
        GameObject blank = Node("Blank", pages);
        GameObject[] pageArray = { home, add, list, chart, detail, blank };
        foreach (GameObject page in pageArray) page.SetActive(false);

        GameManager gm = manager.AddComponent<GameManager>();
        gm.canvas = canvas;
        gm.warning = WarningNotice();
        gm.Pages = pageArray;
        gm.isPub = isPub;
        manager.AddComponent<TargetFrameRate>();
        if (toJpg) manager.AddComponent<ToJpg>();

        var nav = navBar.AddComponent<NavigationBarController>();
        string[] tabs = { "主页", "添加", "列表", "图表" };
        UnityEngine.Events.UnityAction[] taps = { nav.Btn_optionA, nav.Btn_optionB, nav.Btn_optionC, nav.Btn_optionD };
        nav.optionsElement = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            Button tab = ButtonNode("Tab" + i, navBar);
            Label("Label", tab.gameObject, tabs[i], White);
            tab.onClick.AddListener(taps[i]);
            nav.optionsElement[i] = tab.gameObject;
        }
        nav.optionsSprite = new Sprite[8];
        for (int i = 0; i < 8; i++) nav.optionsSprite[i] = Blank(64, 64);
        nav.upBarTitle = title.gameObject;
        nav.pages = pageArray;

        BuildHome(home, entry, detail);
        BuildAdd(add, option);
        BuildList(list, entry, detail, option, yearOption);
        BuildDetail(detail);
    }

    void BuildHome(GameObject home, GameObject entry, GameObject detail)
    {
        GameObject template = Node("BannerItem", prefabs);
        template.AddComponent<Image>();
        Node("Shade", template).AddComponent<Image>();
        Label("Caption", template, "", White);

        var banner = Node("Banner", home).AddComponent<RotationImage2D>();
        banner.image_ = template;
        banner.itemSize = new Vector2(600, 300);
        banner.sprites = new Sprite[4];
        for (int i = 0; i < 4; i++) banner.sprites[i] = Blank(600, 300);
        banner.strings = new[] { "本季新番", "正在追的番", "高分推荐", "剧场版合集" };

        var controller = home.AddComponent<PageAController>();
        controller.comicEntry = entry;
        controller.comicList = Node("Content", Node("Viewport", Node("Scroll", home)));
        controller.detailPage = detail;
    }

    void BuildAdd(GameObject add, GameObject option)
    {
        GameObject head = Node("Head", add);
        ButtonNode("Cover", head);
        InputRow("Name", head, "番剧名称", false);
        InputRow("Series", head, "系列", false);
        InputRow("Release", head, "发布日期", true);
        InputRow("Start", head, "开始日期", true);
        InputRow("End", head, "结束日期", true);

        GameObject buttons = Node("Buttons", add);
        string[] names = { "Save", "Reset", "Cancel" }, labels = { "添加", "重置", "取消" };
        for (int i = 0; i < 3; i++)
        {
            GameObject holder = Node(names[i], buttons);
            Node("Icon", holder).AddComponent<Image>();
            Label("Label", holder, labels[i], White);
            ButtonNode("Button", holder);
        }

        GameObject content = Node("Content", Node("Viewport", Node("Scroll", add)));
        InputRow("Score", content, "评分", false);
        InputRow("Episode", content, "集数", false);
        OptionRow("Progress", content, "观看进度", Red, 1, "正在看", "已看完");
        OptionRow("Pattern", content, "番剧类型", Yellow, 1, "番剧", "剧场版", "Galgame", "视频解说");
        GameObject tags = Node("Tags", content);
        Label("Label", tags, "番剧标签", White);
        Label("Hint", tags, "最多4个", Grey);
        Node("Tags1", tags);
        Node("Tags2", tags);
        Node("Brief", content).AddComponent<InputField>();

        add.AddComponent<PageBController>().filterOption = option;
    }

    void BuildList(GameObject list, GameObject entry, GameObject detail, GameObject option, GameObject yearOption)
    {
        GameObject scroll = Node("Scroll", list);
        GameObject content = Node("Content", Node("Viewport", scroll));
        Label("Header", content, "", White);
        ButtonNode("BackToTop", list).gameObject.SetActive(false);

        GameObject filter = Node("Filter", list);
        filter.AddComponent<Animator>();
        GameObject bar = Node("SearchBar", filter);
        Node("Icon", bar).AddComponent<Image>();
        Label("Hint", bar, "搜索", Grey);
        Node("Search", bar).AddComponent<InputField>();
        ButtonNode("FilterToggle", bar);
        ButtonNode("Clear", bar);
        OptionRow("Progress", filter, "观看进度", White, 2, "正在看", "已看完", "全部");
        OptionRow("Sort", filter, "排列顺序", White, 2, "观看时间", "发布时间", "剧集", "评分");
        OptionRow("Pattern", filter, "番剧类型", White, 2, "全部", "番剧", "剧场版", "Galgame", "视频解说");
        OptionRow("Tag", filter, "番剧标签", White, 2);
        OptionRow("Release", filter, "发布年份", White, 2);
        OptionRow("Start", filter, "观看年份", White, 2);

        var controller = list.AddComponent<PageCController>();
        controller.filter = filter;
        controller.filterOption = option;
        controller.filterOptionData = yearOption;
        controller.comicEntry = entry;
        controller.comicList = content;
        controller.detailPage = detail;
        listScroll = scroll.AddComponent<ScrollRect>();
        listScroll.onValueChanged.AddListener(controller.ListPositionUpdate);
    }

    void BuildDetail(GameObject detail)
    {
        ButtonNode("Back", detail).onClick.AddListener(() => detail.SetActive(false));
        Node("Cover", detail).AddComponent<Image>();
        foreach (string name in new[] { "Name", "Series", "Progress", "Pattern", "Episode", "Score", "Tags", "Release", "StartDate", "EndDate", "Brief" })
            Label(name, detail, "", White);
        detail.AddComponent<PageEController>();
    }

    GameObject ComicEntry()
    {
        GameObject entry = Node("ComicEntry", prefabs);
        Node("Cover", entry).AddComponent<Image>();
        Label("Text", Image("Badge", entry), "", White);
        ButtonNode("Copy", Label("Name", entry, "", White).gameObject);
        Label("Text", Node("Pattern", entry), "", White);
        Label("Score", entry, "", White);
        Label("Text", Node("Tags", entry), "", White);
        Label("Text", Node("Release", entry), "", White);
        Label("Text", Label("WatchDate", entry, "", White).gameObject, "", White);
        foreach (string name in new[] { "PlusOne", "Detail" })
        {
            GameObject holder = Node(name, entry);
            Node("Icon", holder).AddComponent<Image>();
            Label("Label", holder, name == "PlusOne" ? "+1" : "详情", White);
            ButtonNode("Button", holder);
        }
        return entry;
    }

    GameObject WarningNotice()
    {
        GameObject notice = Image("Warning", prefabs);
        notice.tag = "Warning";
        notice.AddComponent<Warning>();
        Label("Text", notice, "", White);
        return notice;
    }

    static GameObject Option(string name, GameObject parent, string text)
    {
        GameObject option = Node(name, parent);
        Label("Text", option, text, White);
        ButtonNode("Button", option);
        return option;
    }

    // A labelled row whose options sit at child 1 (or 2) / 0 / 0, as the pages' GetChild chains look.
    static void OptionRow(string name, GameObject parent, string label, Color labelColor, int listIndex, params string[] options)
    {
        GameObject row = Node(name, parent);
        Label("Label", row, label, labelColor);
        if (listIndex == 2) Node("Line", row).AddComponent<Image>();
        GameObject list = Node("List", Node("Viewport", Node("Scroll", row)));
        foreach (string text in options) Option(text, list, text);
    }

    static void InputRow(string name, GameObject parent, string label, bool today)
    {
        GameObject row = Node(name, parent);
        Label("Label", row, label, White);
        Node("Input", row).AddComponent<InputField>();
        if (today) ButtonNode("Today", row);
    }

    static GameObject Node(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Image(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        return go;
    }

    static Text Label(string name, GameObject parent, string text, Color color)
    {
        Text label = Node(name, parent).AddComponent<Text>();
        label.text = text;
        label.color = color;
        return label;
    }

    static Button ButtonNode(string name, GameObject parent)
    {
        return Image(name, parent).AddComponent<Button>();
    }

    static Sprite Blank(int width, int height)
    {
        return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }
}
