/*
 * Drives the player end to end. Each test builds an App over fresh database copies, seeds rows
 * with AddShow or raw SQL before Start, and then issues tap, type, pick, scroll, drag and wait
 * commands. It checks scene texts, visibility, notices and database rows. Several tests hold on to
 * a cover texture and later assert that it == null, which means they expect the texture to compare
 * equal to null once the player has replaced it.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, through the player's scene and commands.</summary>
public class JobTests
{
    /// <summary>
    /// Label colour of the selected tab, compared with the stub's Color ==, which is exact for each
    /// channel.
    /// </summary>
    static readonly UnityEngine.Color Selected = new UnityEngine.Color(0, 0.8f, 1, 1);

    [Fact]
    public void StartShowsTheHomeTabAloneAndSetsTheBarsAndFrameRate()
    {
        using (var app = new App().Start())
        {
            Assert.Equal("追番主页", app.Text("TopBar/Title"));
            // Only Pages/0 of the six pages Pages/0 to Pages/5 is shown at start.
            Assert.Equal(new[] { true, false, false, false, false, false }, Enumerable.Range(0, 6).Select(i => app.Shown("Pages/" + i)));
            Assert.Equal(ApplicationChrome.States.TranslucentOverContent, ApplicationChrome.navigationBarState);
            Assert.Equal(ApplicationChrome.States.TranslucentOverContent, ApplicationChrome.statusBarState);
            Assert.Equal(0xffffffu, ApplicationChrome.navigationBarColor);
            Assert.Equal(0xffffffu, ApplicationChrome.statusBarColor);
            // At 120, the stub's Time.deltaTime is 1/120 s per frame.
            Assert.Equal(120, Application.targetFrameRate);
        }
    }

    [Fact]
    public void TabsShowTheirPageAndTitleAndHideTheDetailPage()
    {
        using (var app = new App())
        {
            app.AddShow(1, "A", image: App.Png(365, 500));
            // Opens the detail page of show 1 and then taps Tab0; the next line expects the detail
            // page to stay open.
            app.Start().Run("tap " + App.Home + "0/Detail/Button", "tap NavBar/Tab0");
            Assert.True(app.Shown("Pages/Detail"));
            Texture2D homeCover = Cover(app, App.Home + "0/Cover"), detailCover = Cover(app, "Pages/Detail/Cover");
            string[] titles = { "追番主页", "添加番剧", "番剧列表", "番剧图表" };
            foreach (int tab in new[] { 1, 2, 3, 0 })
            {
                app.Run("tap NavBar/Tab" + tab);
                Assert.Equal(titles[tab], app.Text("TopBar/Title"));
                // Page i is shown exactly when i is the tapped tab, so Pages/4 and Pages/5 stay
                // hidden for every tab.
                Assert.Equal(Enumerable.Range(0, 6).Select(i => i == tab), Enumerable.Range(0, 6).Select(i => app.Shown("Pages/" + i)));
                Assert.Equal(Selected, app.Find("NavBar/Tab" + tab + "/Label").GetComponent<Text>().color);
            }
            app.Run("tap " + App.Home + "0/Detail/Button");
            // Reopening the detail page must have replaced both covers held from the first visit,
            // and the fresh ones are not null.
            Assert.True(homeCover == null && detailCover == null);
            Assert.NotNull(Cover(app, App.Home + "0/Cover"));
            Assert.NotNull(Cover(app, "Pages/Detail/Cover"));
        }
    }

    static Texture2D Cover(App app, string path) { return app.Find(path).GetComponent<UnityEngine.UI.Image>().sprite.texture; }

    [Fact]
    public void HomeListsShowsInProgressNewestFirstWithFormattedTexts()
    {
        using (var app = new App())
        {
            // Show 3 is already watched (已看完), so it is left out. The other three rows are ordered
            // by start date, newest first: Newest (20240301), then Older (20240101), then Unknown
            // with no date last.
            app.AddShow(1, "Unknown", pattern: "剧场版");
            app.AddShow(2, "Newest", episode: "3", start: "20240301", score: "85", tags: "战斗;恋爱", release: "202401");
            app.AddShow(3, "Done", progress: "已看完", start: "20240501");
            app.AddShow(4, "Older", start: "20240101");
            app.Start();
            Assert.Equal(new[] { "Newest", "Older", "Unknown" }, Enumerable.Range(0, 3).Select(i => app.Text(App.Home + i + "/Name")));
            Assert.Equal(3, app.Find(App.Home).transform.childCount);
            // Worked values for row 0: episode "3" gives 第3集, score "85" gives 8.5分, tags "战斗;恋爱"
            // are split on ';' and each is followed by a space, release 202401 gives 2024年01月番,
            // and start 20240301 gives 2024年03月01日.
            Assert.Equal("第3集", app.Text(App.Home + "0/Badge/Text"));
            Assert.Equal("8.5分", app.Text(App.Home + "0/Score"));
            Assert.Equal("战斗 恋爱 ", app.Text(App.Home + "0/Tags/Text"));
            Assert.Equal("2024年01月番", app.Text(App.Home + "0/Release/Text"));
            Assert.Equal("2024年03月01日", app.Text(App.Home + "0/WatchDate/Text"));
            // Older is a 番剧 with an empty episode, so its badge is hidden, while Unknown, a 剧场版,
            // shows the pattern as its badge.
            Assert.False(app.Shown(App.Home + "1/Badge"));
            Assert.Equal("剧场版", app.Text(App.Home + "2/Badge/Text"));
            Assert.Equal("未评分", app.Text(App.Home + "2/Score"));
            Assert.Equal("发布日期未知", app.Text(App.Home + "2/Release/Text"));
            Assert.Equal("观看日期未知", app.Text(App.Home + "2/WatchDate/Text"));
        }
    }

    [Fact]
    public void CopyingANamePutsItOnTheClipboard()
    {
        using (var app = new App())
        {
            app.AddShow(1, "葬送的芙莉莲");
            // The stub's TextEditor.Copy puts the text on Host.clipboard only after SelectAll.
            app.Start().Run("tap " + App.Home + "0/Name/Copy");
            Assert.Equal("葬送的芙莉莲", Host.clipboard);
            Assert.Equal("已复制到剪切板", app.Notice());
        }
    }

    [Fact]
    public void PlusOneAsksThenWritesTheNextEpisode()
    {
        using (var app = new App())
        {
            app.AddShow(1, "Series", episode: "3", start: "20240302");
            app.AddShow(2, "Movie", pattern: "剧场版", start: "20240301");
            // Row 0 is Series, because 20240302 is newer than Movie's 20240301. The first tap only
            // asks for confirmation and leaves Episode at "3"; the second writes "4" and updates
            // the badge.
            app.Start().Run("wait 3", "tap " + App.Home + "0/PlusOne/Button");
            Assert.Equal("确认观看吗", app.Notice());
            Assert.Equal("3", app.Value("SELECT Episode FROM Anime WHERE AnimeID = 1"));
            app.Run("tap " + App.Home + "0/PlusOne/Button");
            Assert.Equal("观看集数 += 1", app.Notice());
            Assert.Equal("4", app.Value("SELECT Episode FROM Anime WHERE AnimeID = 1"));
            Assert.Equal("第4集", app.Text(App.Home + "0/Badge/Text"));
            // Confirming +1 on the 剧场版 row gives a notice to check the show's state instead.
            app.Run("wait 3", "tap " + App.Home + "1/PlusOne/Button", "tap " + App.Home + "1/PlusOne/Button");
            Assert.Equal("请检查番剧状态", app.Notice());
        }
    }

    [Fact]
    public void DetailPageShowsTheChosenShow()
    {
        using (var app = new App())
        {
            app.AddShow(1, "Other", start: "20240101");
            app.AddShow(2, "Chosen", episode: "7", start: "20240301", end: "20240401", score: "90", tags: "战斗;恋爱", release: "202401",
                series: "S", image: App.Png(365, 500));
            app.Sql("AnimeList.db", "UPDATE Anime SET Brief = 'B' WHERE AnimeID = 2");
            app.Start().Run("tap " + App.Home + "0/Detail/Button");
            // Row 0 is Chosen because 20240301 is newer than 20240101, and its id, 2, is kept on
            // the GameManager instance.
            Assert.Equal(2, GameManager._instance.animeID);
            string[] expected = { "Chosen", "S", "正在看", "番剧", "7", "90", "战斗;恋爱", "202401", "20240301", "20240401", "B" };
            // Detail children named 2 to 12, since Range(2, 11) yields 2 through 12, hold the
            // fields in this order, ending with the brief set by the UPDATE above.
            Assert.Equal(expected, Enumerable.Range(2, 11).Select(i => app.Text("Pages/Detail/" + i)));
            Assert.Equal(365, app.Find("Pages/Detail/Cover").GetComponent<UnityEngine.UI.Image>().sprite.rect.width);
            app.Run("tap Pages/Detail/Back");
            Assert.False(app.Shown("Pages/Detail"));
        }
    }

    [Fact]
    public void AddFormInsertsARowWithTheNextIdAndAJpegCover()
    {
        using (var app = new App())
        {
            File.WriteAllBytes(Path.Combine(app.dir, "cover.png"), App.Png(800, 600));
            app.Start().Run("tap NavBar/Tab1", "pick " + Path.Combine(app.dir, "cover.png"), "tap " + App.Head + "Cover",
                "type " + App.Head + "Name/Input 葬送的芙莉莲", "type " + App.Head + "Series/Input 芙莉莲", "tap " + App.Head + "Release/Today",
                "tap " + App.Head + "Start/Today", "tap " + App.Head + "End/Today", "type " + App.Form + "Score/Input 95",
                "type " + App.Form + "Episode/Input 3", "tap " + App.Form + "Progress/Scroll/Viewport/List/1/Button",
                "tap " + App.Form + "Pattern/Scroll/Viewport/List/1/Button", "tap " + App.Form + "Tags/Tags1/0/Button",
                "tap " + App.Form + "Tags/Tags2/1/Button", "type " + App.Form + "Brief 简介");
            // The Today buttons fill Release with yyyyMM and End with yyyyMMdd from the local
            // clock.
            Assert.Equal(DateTime.Now.ToString("yyyyMM"), app.Find(App.Head + "Release/Input").GetComponent<InputField>().text);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), app.Find(App.Head + "End/Input").GetComponent<InputField>().text);
            Texture2D firstPick = Cover(app, App.Head + "Cover");
            app.Run("tap " + App.Head + "Cover");
            Texture2D secondPick = Cover(app, App.Head + "Cover");
            // The second tap on Cover picked again and replaced the first texture; Save then
            // replaces the second.
            Assert.True(firstPick == null);
            app.Run("tap Pages/Add/Buttons/Save/Button");
            Assert.True(secondPick == null);
            Assert.Equal("已添加番剧信息", app.Notice());
            // The list buttons at index 1 are expected to give 已看完 and 剧场版, and the two tag
            // buttons give "战斗;恋爱" joined by ';'.
            Assert.Equal("1|葬送的芙莉莲|已看完|战斗;恋爱|95|剧场版|3|简介|芙莉莲",
                app.Value("SELECT AnimeID||'|'||AnimeName||'|'||Progress||'|'||AnimeTag||'|'||Score||'|'||Pattern||'|'||Episode||'|'||Brief||'|'||Series FROM Anime"));
            using (var cover = new Bitmap(new MemoryStream((byte[])app.Value("SELECT Image FROM Anime"))))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, cover.RawFormat.Guid);
                // The 800x600 pick is stored as a 365x500 JPEG, whatever the source size.
                Assert.Equal(new Size(365, 500), cover.Size);
            }
            Assert.Equal("", app.Find(App.Head + "Name/Input").GetComponent<InputField>().text);
            // Save has already cleared the form; Reset clears text typed after it as well.
            app.Run("type " + App.Head + "Name/Input X", "tap Pages/Add/Buttons/Reset/Button");
            Assert.Equal("", app.Find(App.Head + "Name/Input").GetComponent<InputField>().text);
            Assert.Equal("已重置信息", app.Notice());
        }
    }

    [Fact]
    public void ListPageFiltersSearchesPagesAndOpensTheFilterPanel()
    {
        using (var app = new App())
        {
            // Twelve in-progress shows with start dates 20240111 to 20240122, so 番12 is the
            // newest. Show 5 alone has series 系列, show 3 alone is 剧场版, and only show 12 has a
            // cover.
            for (int i = 1; i <= 12; i++) app.AddShow(i, "番" + i, start: "202401" + (10 + i), series: i == 5 ? "系列" : "", pattern: i == 3 ? "剧场版" : "番剧",
                image: i == 12 ? App.Png(365, 500) : null);
            app.AddShow(13, "Done", progress: "已看完");
            // Show 11 gets a NULL image rather than an empty blob.
            app.Sql("AnimeList.db", "UPDATE Anime SET Image = NULL WHERE AnimeID = 11");
            app.Start().Run("tap NavBar/Tab2");
            Assert.Equal("共有12条记录", app.Notice());
            // Child 0 is not a row: 番12 sits at index 1. The notice counts 12 of the 13 rows, the
            // first 11 children hold 10 of them, and scrolling near the bottom brings the count to
            // 13.
            Assert.Equal(11, app.Find(App.List).transform.childCount);
            Texture2D cover = Cover(app, App.List + "1/Cover");
            Assert.Equal("番12", app.Text(App.List + "1/Name"));
            app.Run("scroll 0.05");
            Assert.Equal(13, app.Find(App.List).transform.childCount);
            Assert.True(app.Shown("Pages/List/BackToTop"));
            app.Run("tap Pages/List/BackToTop");
            // BackToTop scrolls to the top, position 1, and hides itself.
            Assert.Equal(1, app.player.scene.listScroll.verticalNormalizedPosition);
            Assert.False(app.Shown("Pages/List/BackToTop"));
            app.Run("tap " + App.Filter + "Pattern/Scroll/Viewport/List/2/Button");
            Assert.True(cover == null);
            Assert.Equal("番3", app.Text(App.List + "1/Name"));
            // Only show 3 is 剧场版, so the filtered list has child 0 plus one row.
            Assert.Equal(2, app.Find(App.List).transform.childCount);
            // Pattern button 0 drops the pattern filter, and the search matches show 5 by its
            // series.
            app.Run("tap " + App.Filter + "Pattern/Scroll/Viewport/List/0/Button", "type " + App.Filter + "SearchBar/Search 系列");
            Assert.Equal("番5", app.Text(App.List + "1/Name"));
            app.Run("type " + App.Filter + "SearchBar/Search 没有");
            Assert.Equal("当前查询条件下无记录", app.Notice());
            app.Run("tap " + App.Filter + "SearchBar/Clear");
            // Clearing the search brings back the first page of 11 children.
            Assert.Equal(11, app.Find(App.List).transform.childCount);
            app.Run("tap " + App.Filter + "SearchBar/FilterToggle");
            // FilterToggle alternates between two Animator states, read here through the stub's
            // Animator.state.
            Assert.Equal("筛选展开", app.Find("Pages/List/Filter").GetComponent<Animator>().state);
            app.Run("tap " + App.Filter + "SearchBar/FilterToggle");
            Assert.Equal("筛选收起", app.Find("Pages/List/Filter").GetComponent<Animator>().state);
        }
    }

    [Fact]
    public void CarouselStepsByItselfAndFollowsADrag()
    {
        using (var app = new App().Start().Run("wait 0.1"))
        {
            // Picks the carousel item labelled 本季新番 by the text of its second child, and follows
            // its PosId through timed steps and drags of +40 and -40 along x.
            RotationImageItem first = app.Find("Pages/Home/Banner").transform.children.Select(t => t.GetComponent<RotationImageItem>())
                .Single(item => item.transform.GetChild(1).GetComponent<Text>().text == "本季新番");
            Assert.Equal(0, first.PosId);
            app.Run("wait 5");
            Assert.Equal(3, first.PosId);
            app.Run("drag Pages/Home/Banner/0 40");
            Assert.Equal(0, first.PosId);
            app.Run("wait 5");
            Assert.Equal(1, first.PosId);
            app.Run("drag Pages/Home/Banner/0 -40");
            Assert.Equal(0, first.PosId);
        }
    }

    [Fact]
    public void ANoticeFadesAndANewOneReplacesIt()
    {
        using (var app = new App().Start().Run("tap NavBar/Tab1", "tap " + App.Head + "Release/Today", "tap " + App.Head + "Start/Today"))
        {
            Assert.Equal("自动填写观看日期", app.Notice());
            app.Run("wait 1");
            float alpha = app.Find("Notices/0").GetComponent<UnityEngine.UI.Image>().color.a;
            // One second in, the notice image is partly faded; after another second the notice is
            // gone and Notices has no children.
            Assert.InRange(alpha, 0.01f, 0.82f);
            app.Run("wait 1");
            Assert.Null(app.Notice());
            Assert.Equal(0, app.Find("Notices").transform.childCount);
        }
    }

    [Fact]
    public void ToJpgTurnsPngCoversIntoJpeg()
    {
        using (var app = new App())
        {
            app.AddShow(1, "Png", image: App.Png(40, 50));
            app.AddShow(2, "None");
            app.AddShow(3, "Null");
            app.Sql("AnimeList.db", "UPDATE Anime SET Image = NULL WHERE AnimeID = 3");
            // --tojpg rewrites PNG covers as JPEG. Row 1 then starts with the JPEG start marker FF
            // D8, the empty blob of row 2 stays empty, the NULL of row 3 is left alone, and the
            // output reports one conversion.
            app.Start("--tojpg");
            byte[] cover = (byte[])app.Value("SELECT Image FROM Anime WHERE AnimeID = 1");
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, cover.Take(2));
            Assert.Empty((byte[])app.Value("SELECT Image FROM Anime WHERE AnimeID = 2"));
            Assert.Contains("已转换1", app.output.ToString());
        }
    }

    [Fact]
    public void DbHelperOpensTheEditorAndPhoneDatabases()
    {
        using (var app = new App())
        {
            app.AddShow(1, "Private");
            // Both databases hold id 1 under different names, which shows which file was opened:
            // AnimeList.db by default, and AnimeList_pub.db with --pub.
            app.AddShow(1, "Public", db: "AnimeList_pub.db");
            Assert.Equal("Private", app.Start().Text(App.Home + "0/Name"));
            Assert.Equal("Public", app.Start("--pub").Text(App.Home + "0/Name"));

            string apk = Path.Combine(app.dir, "app.apk"), data = Path.Combine(app.dir, "data");
            Directory.CreateDirectory(data);
            using (ZipArchive zip = ZipFile.Open(apk, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(Path.Combine(app.dir, "AnimeList_pub.db"), "assets/AnimeList_pub.db");
            Assert.Equal("Public", app.Start("--pub", "--device", apk, data).Text(App.Home + "0/Name"));
            // This UPDATE needs data/AnimeList_pub.db to exist, so the previous device start must
            // have copied it there; the next start then reads that copy, not the apk.
            app.Sql("data/AnimeList_pub.db", "UPDATE Anime SET AnimeName = 'Changed'");
            Assert.Equal("Changed", app.Start("--pub", "--device", apk, data).Text(App.Home + "0/Name"));

            File.Copy(Path.Combine(app.dir, "AnimeList.db"), Path.Combine(data, "AnimeList.db"));
            Assert.Equal("Private", app.Start("--device", apk, data).Text(App.Home + "0/Name"));
        }
    }

    [Fact]
    public void DbAccessBuildsEachQueryAgainstARealTable()
    {
        using (var app = new App())
        {
            // After the updates, the rows are 1 A2 6, 2 B 8 and 3 C 9. The last update matches no
            // row, since id 3 is not named B, and reading id, name and score concatenated in id
            // DESC order gives "3C9 2B8 1A26 ".
            var db = new DbAccess("data source=" + Path.Combine(app.dir, "AnimeList.db"));
            db.ExecuteQuery("CREATE TABLE T (id INTEGER, name TEXT, score TEXT)");
            db.InsertInto("T", new[] { "1", "A", "5" });
            db.InsertInto("T", new[] { "2", "B", "7" });
            db.InsertInto("T", new[] { "3", "C", "9" });
            db.UpdateInto("T", new[] { "name", "score" }, new[] { "A2", "6" }, "id", "1");
            db.UpdateIntoCols("T", new[] { "score" }, new[] { "8" }, new[] { "id", "name" }, new[] { "2", "B" });
            db.UpdateIntoCols("T", new[] { "score" }, new[] { "0" }, new[] { "id", "name" }, new[] { "3", "B" });
            SqliteDataReader reader = db.ReadFullTable("T", "id DESC");
            string rows = "";
            while (reader.Read()) rows += reader["id"] + reader["name"].ToString() + reader["score"] + " ";
            Assert.Equal("3C9 2B8 1A26 ", rows);
            // With id > 1 and score < 9, only row 2 qualifies: row 3 has score "9".
            reader = db.SelectWhere("T", new[] { "name", "id" }, new[] { "id", "score" }, new[] { ">", "<" }, new[] { "1", "9" }, "id");
            Assert.True(reader.Read());
            Assert.Equal("B", reader["name"].ToString());
            Assert.False(reader.Read());
            reader = db.SelectFullWhere("T", new[] { "name" }, new[] { "=" }, new[] { "C" });
            Assert.True(reader.Read());
            Assert.Equal("9", reader["score"].ToString());
            // Both row 1 (id 1) and row 3 (name C) are deleted, so the two conditions act as OR
            // and only id 2 remains.
            db.Delete("T", new[] { "id", "name" }, new[] { "1", "C" });
            reader = db.ExecuteQuery("SELECT group_concat(id) FROM T");
            Assert.True(reader.Read());
            Assert.Equal("2", reader[0].ToString());
            // ExecuteQuery is expected to give null for a bad column, while SelectWhere and
            // SelectFullWhere with mismatched array lengths are expected to throw SqliteException.
            Assert.Null(db.ExecuteQuery("SELECT missing FROM T"));
            Assert.Throws<SqliteException>(() => db.SelectWhere("T", new[] { "id" }, new[] { "id" }, new[] { "=", "=" }, new[] { "1" }, "id"));
            Assert.Throws<SqliteException>(() => db.SelectFullWhere("T", new[] { "id" }, new[] { "=" }, new[] { "1", "2" }));
            db.CloseSqlConnection();
            Assert.Null(db.dbConnection);
        }
    }
}
