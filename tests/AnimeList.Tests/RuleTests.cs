/*
 * Tests that each drive the app with scripted commands through the App harness ("tap", "type",
 * "wait", "scroll"), sometimes after seeding rows with AddShow. They then check notices, UI text,
 * child counts and database values. The tests cover add-form validation, ordering and year
 * filtering of finished shows, list paging, the timeout on the plus-one confirmation, and carousel
 * layout.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void EachValidationMessageOfTheAddFormBlocksTheInsert()
    {
        using (var app = new App().Start().Run("tap NavBar/Tab1", "type " + App.Head + "Name/Input N", "tap " + App.Form + "Tags/Tags1/0/Button"))
        {
            // Each case holds a field path, a bad value, the notice it should raise, and the value
            // typed back so that this field stops raising its notice before the next case.
            string[][] cases =
            {
                new[] { App.Head + "Name/Input", "", "请填写番剧名称", "N" },
                new[] { App.Head + "Release/Input", "2024", "请检查发布日期格式", "" },
                new[] { App.Form + "Score/Input", "1000", "请检查评分格式", "" },
                new[] { App.Form + "Episode/Input", "100", "请检查当前集数", "" },
                new[] { App.Head + "Start/Input", "2024", "请检查观看日期格式", "" },
                new[] { App.Head + "End/Input", "2024", "请检查观看日期格式", "" },
            };
            foreach (string[] c in cases)
            {
                app.Run("type " + c[0] + " " + c[1], "tap Pages/Add/Buttons/Save/Button");
                Assert.Equal(c[2], app.Notice());
                app.Run("type " + c[0] + " " + c[3]);
            }
            // Setup already tapped tag 0 once, so this second tap leaves no tag selected and Save
            // reports the missing-tag notice.
            app.Run("tap " + App.Form + "Tags/Tags1/0/Button", "tap Pages/Add/Buttons/Save/Button");
            Assert.Equal("请添加标签", app.Notice());
            // Tapping tags 0 to 4 selects five, one more than the four-tag limit.
            app.Run(Enumerable.Range(0, 5).Select(i => "tap " + App.Form + "Tags/Tags1/" + i + "/Button").ToArray());
            app.Run("tap Pages/Add/Buttons/Save/Button");
            Assert.Equal("最多仅可有4个标签", app.Notice());
            // None of the rejected saves may have inserted a row.
            Assert.Equal(0L, app.Value("SELECT COUNT(*) FROM Anime"));
        }
    }

    [Fact]
    public void FinishedShowsSortAndFilterByEndDate()
    {
        using (var app = new App())
        {
            // Early starts after Late but sorts below it, so order follows end date, latest first.
            // NoEnd has no end date and comes last.
            app.AddShow(1, "NoEnd", progress: "已看完", start: "20240901");
            app.AddShow(2, "Early", progress: "已看完", start: "20240801", end: "20240301");
            app.AddShow(3, "Late", progress: "已看完", start: "20240101", end: "20240501");
            app.AddShow(4, "Before", progress: "已看完", start: "20240102", end: "20231201");
            app.Start().Run("tap NavBar/Tab2", "tap " + App.Filter + "Progress/Scroll/Viewport/List/1/Button");
            Assert.Equal(new[] { "Late", "Early", "Before", "NoEnd" }, Enumerable.Range(1, 4).Select(i => app.Text(App.List + i + "/Name")));
            Assert.Equal("看完日期", app.Text(App.List + "1/WatchDate"));
            Assert.Equal("2024年05月01日", app.Text(App.List + "1/WatchDate/Text"));
            Transform years = app.Find(App.Filter + "Start/Scroll/Viewport/List").transform;
            // The year's index is looked up by its label rather than hard-coded, because the
            // position of 2024 depends on which years the filter lists.
            int year2024 = years.children.FindIndex(t => t.GetChild(0).GetComponent<Text>().text == "2024");
            app.Run("tap " + App.Filter + "Start/Scroll/Viewport/List/" + year2024 + "/Button");
            // Child count is one more than the number of shown items, so 3 means only Late and
            // Early pass the 2024 filter. Before ends in 2023 and NoEnd has no end date.
            Assert.Equal(3, app.Find(App.List).transform.childCount);
            Assert.Equal(new[] { "Late", "Early" }, Enumerable.Range(1, 2).Select(i => app.Text(App.List + i + "/Name")));
        }
    }

    [Fact]
    public void ListStopsPagingAtTheLastPage()
    {
        using (var app = new App())
        {
            for (int i = 1; i <= 12; i++) app.AddShow(i, "番" + i);
            app.Start().Run("tap NavBar/Tab2", "scroll 0.05", "scroll 0.5", "scroll 0.05");
            // 13 children are the 12 seeded items plus the extra child. The third scroll leaves
            // PageNum at 2, so paging stopped after the last page.
            Assert.Equal(13, app.Find(App.List).transform.childCount);
            Assert.Equal(2, app.Find("Pages/List").GetComponent<PageCController>().PageNum);
        }
    }

    [Fact]
    public void PlusOneConfirmationLapsesAfterTwoSeconds()
    {
        using (var app = new App())
        {
            app.AddShow(1, "Series", episode: "3");
            // The first tap asks for confirmation. After 2.5 s the two-second window has lapsed,
            // so the second tap asks again instead of confirming, and Episode stays "3".
            app.Start().Run("wait 3", "tap " + App.Home + "0/PlusOne/Button", "wait 2.5", "tap " + App.Home + "0/PlusOne/Button");
            Assert.Equal("确认观看吗", app.Notice());
            Assert.Equal("3", app.Value("SELECT Episode FROM Anime"));
        }
    }

    [Fact]
    public void CarouselPlacesItemsBySlotPositionScaleAndDrawOrder()
    {
        using (var app = new App().Start().Run("wait 0.1"))
        {
            // Arrays are indexed by PosId. Slot 0 is centred at full scale and drawn last, so it
            // is on top. Slots 1 and 3 sit at ±600 at 0.75 scale, and slot 2 sits behind at 0.5.
            float[] x = { 0, 600, 0, -600 }, scale = { 1, 0.75f, 0.5f, 0.75f };
            int[] order = { 3, 1, 0, 2 };
            Transform banner = app.Find("Pages/Home/Banner").transform;
            for (int step = 0; step < 2; step++)
            {
                // The second pass runs after the carousel has rotated and checks that the layout
                // still follows each item's new slot.
                if (step == 1) app.Run("wait 5.6");
                foreach (Transform item in banner.children)
                {
                    int slot = item.GetComponent<RotationImageItem>().PosId;
                    Assert.Equal(x[slot], item.localPosition.x, 3);
                    Assert.Equal(scale[slot], item.localScale.x, 3);
                    Assert.Equal(order[slot], banner.children.IndexOf(item));
                    // Only the item in slot 0 is fully opaque.
                    Assert.Equal(slot == 0 ? 1 : 0, item.GetComponent<Image>().color.a);
                }
            }
        }
    }
}
