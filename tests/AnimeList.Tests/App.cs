/*
 * Gives each test a temporary folder holding copies of every .db file under src/StreamingAssets,
 * and sends Console output into a buffer until Dispose restores the console and deletes the
 * folder. Start builds a new Player on that folder with --assets followed by any extra options,
 * and Run feeds it text commands. The remaining helpers read texts, visibility and the warning
 * notice from its scene, or fill and query the copied databases directly. Console.SetOut is
 * process-wide, so the assembly runs its tests one at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The player on temporary copies of the shipped databases, with its output captured.</summary>
public sealed class App : IDisposable
{
    /// <summary>
    /// Scene path prefixes, joined with the rest of a path as in Form + "Score/Input".
    /// </summary>
    public const string Form = "Pages/Add/Scroll/Viewport/Content/", Head = "Pages/Add/Head/", Home = "Pages/Home/Scroll/Viewport/Content/",
        List = "Pages/List/Scroll/Viewport/Content/", Filter = "Pages/List/Filter/";
    public readonly string dir = Path.Combine(Path.GetTempPath(), "animelist-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    public Player player;

    public App()
    {
        string assets = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(assets, "src", "StreamingAssets"))) assets = Path.GetDirectoryName(assets);
        Directory.CreateDirectory(dir);
        foreach (string db in Directory.GetFiles(Path.Combine(assets, "src", "StreamingAssets"), "*.db"))
            File.Copy(db, Path.Combine(dir, Path.GetFileName(db)));
        Console.SetOut(output);
    }

    public App Start(params string[] options)
    {
        // Each call makes a new Player, so calling Start twice restarts the program on the same
        // copied files.
        player = new Player(new[] { "--assets", dir }.Concat(options).ToArray());
        return this;
    }

    public App Run(params string[] commands)
    {
        foreach (string command in commands) player.Run(command);
        return this;
    }

    public GameObject Find(string path) { return player.Find(path); }
    public string Text(string path) { return Find(path).GetComponent<Text>().text; }
    public bool Shown(string path) { return Find(path).activeInHierarchy; }

    public string Notice()
    {
        GameObject[] notices = GameObject.FindGameObjectsWithTag("Warning");
        // Single throws when more than one object has the Warning tag; the text comes from that
        // object's first child.
        return notices.Length == 0 ? null : notices.Single().transform.GetChild(0).GetComponent<Text>().text;
    }

    public void AddShow(int id, string name, string progress = "正在看", string pattern = "番剧", string episode = "", string start = "",
        string end = "", string score = "", string tags = "日常", string release = "", string series = "", byte[] image = null, string db = "AnimeList.db")
    {
        // VALUES is positional, so the argument order follows the Anime table's columns: the
        // literal '' fills the column between the end date and the series, and a null image is
        // stored as an empty blob.
        Sql(db, "INSERT INTO Anime VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, '', @p10, @p11)",
            id, name, progress, tags, score, release, pattern, episode, start, end, series, image ?? new byte[0]);
    }

    public object Sql(string db, string sql, params object[] values)
    {
        using (var connection = new SqliteConnection("data source=" + Path.Combine(dir, db)))
        {
            connection.Open();
            using (var command = new SqliteCommand(sql, connection))
            {
                // Values bind by position to @p0, @p1 and so on, matching the names in the SQL.
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                // Returns the first column of the first row, or null when there is none; callers
                // ignore the result of INSERT and UPDATE.
                return command.ExecuteScalar();
            }
        }
    }

    public object Value(string sql, params object[] values) { return Sql("AnimeList.db", sql, values); }

    public static byte[] Png(int width, int height)
    {
        using (var bitmap = new Bitmap(width, height))
        using (var stream = new MemoryStream())
        {
            // Draws one red row across the middle, at height / 2.
            for (int x = 0; x < width; x++) bitmap.SetPixel(x, height / 2, System.Drawing.Color.Red);
            bitmap.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Deletion failures with IOException are ignored, so Dispose does not throw on them.
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
