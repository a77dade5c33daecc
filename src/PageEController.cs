/*
 * Fills the detail page each time it is activated by reading the one Anime row whose AnimeID
 * matches GameManager's selected id, then showing its cover and eleven text fields on the page's
 * children. Child 1 holds the cover Image, and children 2 to 12 hold the Text components in the
 * order of the fields array. Reordering the page's children therefore changes which label shows
 * which field.
 */
using UnityEngine;
using UnityEngine.UI;
using Mono.Data.Sqlite;

public class PageEController : MonoBehaviour
{
    //界面被激活时查询GameManager中选中的番剧，显示其详细信息
    private void OnEnable()
    {
        AnimeInfo animeInfo = new AnimeInfo();
        DbHelper dbHelper = new DbHelper();
        DbAccess sql = dbHelper.DbConnection();
        SqliteDataReader sqReader = sql.SelectFullWhere("Anime", new string[] { "AnimeID" }, new string[] { "=" }, new string[] { GameManager._instance.animeID.ToString() });
        // When no row matches, the fields keep whatever AnimeInfo's constructor gives them, and
        // the ?? below turns null texts into empty strings.
        if (sqReader.Read())
        {
            animeInfo.AnimeID = int.Parse(sqReader["AnimeID"].ToString());
            animeInfo.AnimeName = sqReader["AnimeName"].ToString();
            animeInfo.Progress = sqReader["Progress"].ToString();
            animeInfo.AnimeTag = sqReader["AnimeTag"].ToString();
            animeInfo.Score = sqReader["Score"].ToString();
            animeInfo.ReleaseDate = sqReader["ReleaseDate"].ToString();
            animeInfo.Pattern = sqReader["Pattern"].ToString();
            animeInfo.Episode = sqReader["Episode"].ToString();
            animeInfo.StartDate = sqReader["StartDate"].ToString();
            animeInfo.EndDate = sqReader["EndDate"].ToString();
            animeInfo.Brief = sqReader["Brief"].ToString();
            animeInfo.Series = sqReader["Series"].ToString();
            // The as cast gives null for a NULL column (DBNull), and the check below treats that
            // as no cover.
            animeInfo.Image = sqReader["Image"] as byte[];
        }
        // Every value is copied into animeInfo before this point, since the reader cannot be read
        // once its connection is closed.
        sql.CloseSqlConnection();

        //封面：先释放上一次打开时创建的贴图和Sprite
        GameManager._instance.DestroySprite(transform.GetChild(1).GetComponent<Image>().sprite);
        if (animeInfo.Image == null || animeInfo.Image.Length == 0)
        {
            transform.GetChild(1).GetComponent<Image>().sprite = null;
        }
        else
        {
            // LoadImage resizes the texture to the decoded image, so 365 by 500 only matters until
            // it succeeds.
            Texture2D cover = new Texture2D(365, 500);
            cover.LoadImage(animeInfo.Image);
            transform.GetChild(1).GetComponent<Image>().sprite = Sprite.Create(cover, new Rect(0, 0, cover.width, cover.height), new Vector2(0.5f, 0.5f));
        }
        //番名、系列、进度、类型、集数、评分、标签、发布日期、开始和结束日期、简介
        string[] fields = { animeInfo.AnimeName, animeInfo.Series, animeInfo.Progress, animeInfo.Pattern, animeInfo.Episode, animeInfo.Score,
                            animeInfo.AnimeTag, animeInfo.ReleaseDate, animeInfo.StartDate, animeInfo.EndDate, animeInfo.Brief };
        for (int i = 0; i < fields.Length; i++)
        {
            transform.GetChild(i + 2).GetComponent<Text>().text = fields[i] ?? "";
        }
    }
}
