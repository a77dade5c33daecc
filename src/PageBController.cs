/*
 * Collects the details of a new anime entry from a Unity form, validates them, and inserts them as
 * one row of the SQLite table Anime, with an optional cover image stored as JPG bytes. Awake wires
 * every button once through InitUI, and OnEnable resets the form through ClearInput each time the
 * page is shown. Selection is held only in text colours: a single-choice option counts as chosen
 * when its colour equals its list heading's colour, and a tag counts as chosen when its colour
 * equals GameManager's lightBlue. AddInput fills the shared animeInfoAdd through GetInput, takes
 * the next ID, inserts the row and then writes the image. A picked cover is copied, scaled and
 * centre-cropped to 365x500 before it becomes the preview sprite.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every field is reached by fixed GetChild indices, so reordering or inserting children in the
/// scene hierarchy changes which control each lookup hits.
/// </summary>
public class PageBController : MonoBehaviour
{
    /// <summary>
    /// Unity runs Awake before the first OnEnable, so the divs array is filled before ClearInput
    /// first reads it.
    /// </summary>
    void Awake()
    {
        InitUI();
    }

    void OnEnable()
    {
        ClearInput();
    }

    void InitUI()
    {
        // divs is read by ClearInput, GetInput, AddInput and SelectIconFromAlbum, so these three
        // assignments must happen before any of them runs.
        divs[0] = this.gameObject.transform.GetChild(0);
        divs[1] = this.gameObject.transform.GetChild(1);
        divs[2] = this.gameObject.transform.GetChild(2).GetChild(0).GetChild(0);
        //banner
        divs[0].GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
        // Passes -1 as maxSize, the same value as the parameter default.
        divs[0].GetChild(0).GetComponent<Button>().onClick.AddListener(delegate { SelectIconFromAlbum(-1);});  //选取图片
        divs[0].GetChild(3).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        divs[0].GetChild(3).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate {
            // Six characters (year and month), the one non-empty length GetInput accepts for the
            // release date.
            divs[0].GetChild(3).GetChild(1).GetComponent<InputField>().text = System.DateTime.Now.ToString("yyyyMM");
            GameManager._instance.WarningBar("自动填写发布日期");
        });//自动填写发布日期
        divs[0].GetChild(4).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        divs[0].GetChild(4).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate {
            // Eight characters (year, month, day), matching the length GetInput requires for a
            // non-empty start date.
            divs[0].GetChild(4).GetChild(1).GetComponent<InputField>().text = System.DateTime.Now.ToString("yyyyMMdd");
            GameManager._instance.WarningBar("自动填写观看日期");
        });//自动填写开始日期
        divs[0].GetChild(5).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        divs[0].GetChild(5).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate {
            // Same eight-character form, matching the end date check in GetInput.
            divs[0].GetChild(5).GetChild(1).GetComponent<InputField>().text = System.DateTime.Now.ToString("yyyyMMdd");
            GameManager._instance.WarningBar("自动填写结束日期");
        });//自动填写今日日期
        //状态部分
        Transform ProgressList = divs[2].GetChild(2).GetChild(1).GetChild(0).GetChild(0).transform;
        // The heading's colour doubles as the "selected" colour; GetInput later finds the chosen
        // option by comparing against it.
        Color ProgressColor = divs[2].GetChild(2).GetChild(0).GetComponent<Text>().color;
        for (int i = 0; i < ProgressList.childCount; i++)
        {
            // The for variable is shared by all iterations, so each closure needs its own copy;
            // capturing i directly would make every handler use childCount and fail in GetChild.
            int temp = i;
            ProgressList.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            ProgressList.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                ProgressList.GetChild(temp).GetChild(0).GetComponent<Text>().color = ProgressColor;
                // Colours the tapped option first, then GrayOptions whitens every other index, so
                // exactly one option in the list carries the heading colour.
                GrayOptions(ProgressList, temp);
            });//改变当前选项的颜色
        }
        // Same single-choice scheme as the progress list, keyed to this list's own heading colour.
        Transform PatternList = divs[2].GetChild(3).GetChild(1).GetChild(0).GetChild(0).transform;
        Color PatternColor = divs[2].GetChild(3).GetChild(0).GetComponent<Text>().color;
        for (int i = 0; i < PatternList.childCount; i++)
        {
            int temp = i;
            PatternList.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            PatternList.GetChild(temp).GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
            {
                PatternList.GetChild(temp).GetChild(0).GetComponent<Text>().color = PatternColor;
                GrayOptions(PatternList, temp);
            });//改变当前选项的颜色
        }
        //底部按键部分
        this.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        // These bottom buttons sit under this.transform.GetChild(1), the same object stored in
        // divs[1].
        this.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate{ AddInput();}) ;//目前信息写入数据库
        this.transform.GetChild(1).GetChild(1).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        this.transform.GetChild(1).GetChild(1).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate { ClearInput(); GameManager._instance.WarningBar("已重置信息"); }); ;// 清空输入框
        this.transform.GetChild(1).GetChild(2).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        this.transform.GetChild(1).GetChild(2).GetChild(2).GetComponent<Button>().onClick.AddListener(delegate { GameManager._instance.WarningBar("这个按钮没有用"); });//取消更改(暂时没用)
        Transform typeDiv1 = divs[2].GetChild(4).GetChild(2);
        Transform typeDiv2 = divs[2].GetChild(4).GetChild(3);
        // Starts at 1, so type[0] never becomes a tag; indices 1 to 7 go to the first row and the
        // rest to the second, e.g. a 12-entry array gives 7 and 4.
        for (int i = 1; i < GameManager._instance.type.Length; i++)
        {
            GameObject option = Instantiate(filterOption);
            // Assigning parent keeps the world scale, so the local scale is reset next to stop the
            // option inheriting a distorted size.
            option.transform.parent = i <= 7 ?typeDiv1:typeDiv2;
            option.transform.localScale = new Vector3(1, 1, 1);
            option.transform.GetChild(0).GetComponent<Text>().text = GameManager._instance.type[i];
            option.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            option.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate {
                // Toggles between lightBlue (selected) and white, so any number of tags can be on
                // here; the four-tag limit is enforced only in GetInput.
                if (option.transform.GetChild(0).GetComponent<Text>().color == GameManager._instance.lightBlue)
                    option.transform.GetChild(0).GetComponent<Text>().color = GameManager._instance.white;
                else
                    option.transform.GetChild(0).GetComponent<Text>().color = GameManager._instance.lightBlue; 
            });//改变当前选项的颜色
        }
    }

    /// <summary>
    /// Returns the form to its defaults: no cover, empty texts, the first option selected in both
    /// single-choice lists, and no tags.
    /// </summary>
    void ClearInput()
    {
        //释放已选取的封面
        GameManager._instance.DestroySprite(divs[0].GetChild(0).GetComponent<Image>().sprite);
        // The old sprite is passed to GameManager.DestroySprite before the reference is dropped.
        divs[0].GetChild(0).GetComponent<Image>().sprite = null;
        divs[0].GetChild(1).GetChild(1).GetComponent<InputField>().text = "";
        divs[0].GetChild(2).GetChild(1).GetComponent<InputField>().text = "";
        divs[0].GetChild(3).GetChild(1).GetComponent<InputField>().text = "";
        //进度
        Transform ProgressList = divs[2].GetChild(2).GetChild(1).GetChild(0).GetChild(0).transform;
        Color ProgressColor = divs[2].GetChild(2).GetChild(0).GetComponent<Text>().color;
        ProgressList.GetChild(0).GetChild(0).GetComponent<Text>().color = ProgressColor;
        // Index 0 becomes the default choice: its colour was set just above, and GrayOptions
        // whitens every other option.
        GrayOptions(ProgressList, 0);
        //状态
        Transform PatternList = divs[2].GetChild(3).GetChild(1).GetChild(0).GetChild(0).transform;
        Color PatternColor = divs[2].GetChild(3).GetChild(0).GetComponent<Text>().color;
        PatternList.GetChild(0).GetChild(0).GetComponent<Text>().color = PatternColor;
        GrayOptions(PatternList, 0);
        //评分和当前集数
        divs[2].GetChild(0).GetChild(1).GetComponent<InputField>().text = "";
        divs[2].GetChild(1).GetChild(1).GetComponent<InputField>().text = "";
        divs[0].GetChild(4).GetChild(1).GetComponent<InputField>().text = "";
        divs[0].GetChild(5).GetChild(1).GetComponent<InputField>().text = "";
        //标签
        Transform typeDiv1 = divs[2].GetChild(4).GetChild(2);
        Transform typeDiv2 = divs[2].GetChild(4).GetChild(3);
        // -1 matches no child index, so every tag in both rows is whitened.
        GrayOptions(typeDiv1, -1);
        GrayOptions(typeDiv2, -1);
        //简介
        divs[2].GetChild(5).GetComponent<InputField>().text = "";
    }

    /// <summary>
    /// Reads the form into animeInfoAdd and stops at the first failed check with a warning and
    /// false; fields stored before that point stay in animeInfoAdd. Date checks look only at
    /// length: empty, or exactly 6 characters (release) or 8 (start and end).
    /// </summary>
    public bool GetInput()
    {
        string animeName = divs[0].GetChild(1).GetChild(1).GetComponent<InputField>().text;
        // The name is the only field that may not be left empty.
        if (animeName.Length == 0)
        {
            GameManager._instance.WarningBar("请填写番剧名称");
            return false;
        }
        animeInfoAdd.AnimeName = animeName;
        animeInfoAdd.Series = divs[0].GetChild(2).GetChild(1).GetComponent<InputField>().text;
        string ReleaseDate = divs[0].GetChild(3).GetChild(1).GetComponent<InputField>().text;  // 发布日期
        if (ReleaseDate.Length != 0 && ReleaseDate.Length != 6)
        {
            GameManager._instance.WarningBar("请检查发布日期格式");
            return false;
        }
        animeInfoAdd.ReleaseDate = ReleaseDate;
        Transform ProgressList = divs[2].GetChild(2).GetChild(1).GetChild(0).GetChild(0).transform;//进度
        Color ProgressColor = divs[2].GetChild(2).GetChild(0).GetComponent<Text>().color;
        // Takes the option whose colour equals the heading colour; if several match the last one
        // wins, and if none does Progress is not assigned by this loop.
        for ( int i = 0;i < ProgressList.childCount; i++)
        {
            if(ProgressList.GetChild(i).GetChild(0).GetComponent<Text>().color == ProgressColor)
            {
                animeInfoAdd.Progress = ProgressList.GetChild(i).GetChild(0).GetComponent<Text>().text;
            }
        }
        Transform PatternList = divs[2].GetChild(3).GetChild(1).GetChild(0).GetChild(0).transform;//状态
        Color PatternColor = divs[2].GetChild(3).GetChild(0).GetComponent<Text>().color;
        for (int i = 0; i < PatternList.childCount; i++)
        {
            if (PatternList.GetChild(i).GetChild(0).GetComponent<Text>().color == PatternColor)
            {
                animeInfoAdd.Pattern = PatternList.GetChild(i).GetChild(0).GetComponent<Text>().text;
            }
        }
        string score = divs[2].GetChild(0).GetChild(1).GetComponent<InputField>().text;//评分检查
        // && binds tighter than ||, so empty passes; otherwise the text must be at most 3
        // characters and parse as a uint of at most 100. "85" passes; "101", "-5" and "8.5" fail
        // to parse or exceed 100; "1000" fails on length.
        if (score.Length > 3 || score.Length != 0 && !(uint.TryParse(score, out uint scoreValue) && scoreValue <= 100)) //评分限定范围在0-10（满分10，存为十倍，如85即8.5分）
        {
            GameManager._instance.WarningBar("请检查评分格式");
            return false;
        }
        animeInfoAdd.Score = score;
        string Episode = divs[2].GetChild(1).GetChild(1).GetComponent<InputField>().text;
        // Only length is checked: "12" passes, "123" fails, and non-digit text of up to two
        // characters also passes.
        if(Episode.Length > 2)
        {
            GameManager._instance.WarningBar("请检查当前集数");
            return false;
        }
        animeInfoAdd.Episode = Episode;
        string StartDate = divs[0].GetChild(4).GetChild(1).GetComponent<InputField>().text;  // 观看日期
        if (StartDate.Length != 0 && StartDate.Length != 8)
        {
            GameManager._instance.WarningBar("请检查观看日期格式");
            return false;
        }
        animeInfoAdd.StartDate = StartDate;
        string EndDate = divs[0].GetChild(5).GetChild(1).GetComponent<InputField>().text;  // 观看日期
        if (EndDate.Length != 0 && EndDate.Length != 8)
        {
            GameManager._instance.WarningBar("请检查观看日期格式");
            return false;
        }
        animeInfoAdd.EndDate = EndDate;
        // Builds "name;" for each lightBlue tag, first row then second, in child order.
        string tag = "";
        Transform typeDiv1 = divs[2].GetChild(4).GetChild(2);
        Transform typeDiv2 = divs[2].GetChild(4).GetChild(3);//type
        for(int i=0;i<typeDiv1.childCount;i++)
        {
            if(typeDiv1.GetChild(i).GetChild(0).GetComponent<Text>().color == GameManager._instance.lightBlue)
            {
                tag += typeDiv1.GetChild(i).GetChild(0).GetComponent<Text>().text + ";";
            }
        }
        for (int i = 0; i < typeDiv2.childCount; i++)
        {
            if (typeDiv2.GetChild(i).GetChild(0).GetComponent<Text>().color == GameManager._instance.lightBlue)
            {
                tag += typeDiv2.GetChild(i).GetChild(0).GetComponent<Text>().text + ";";
            }
        }
        if(tag.Length ==  0)
        {
            GameManager._instance.WarningBar("请添加标签");
            return false;
        }
        // Drops the trailing separator, leaving one semicolon fewer than the number of tags; more
        // than 3 semicolons means more than 4 tags, e.g. "A;B;C;D;E" has 4 and is rejected.
        tag = tag.Substring(0, tag.Length - 1);
        if (Regex.Matches(tag, ";").Count>3)
        {
            GameManager._instance.WarningBar("最多仅可有4个标签");
            return false;
        }
        animeInfoAdd.AnimeTag = tag;
        animeInfoAdd.Brief = divs[2].GetChild(5).GetComponent<InputField>().text;  // 简介
        return true;
    }

    /// <summary>
    /// Prefab instantiated once per tag in InitUI; it must have a Text at child 0 and a Button at
    /// child 1.
    /// </summary>
    public GameObject filterOption;
    /// <summary>
    /// Shared between GetInput, which fills it, and AddInput, which writes it out.
    /// </summary>
    AnimeInfo animeInfoAdd;
    /// <summary>
    /// Order matters: the row is inserted before ImgInputDB runs, because that update finds the row
    /// by AnimeID and would change nothing if the row did not yet exist.
    /// </summary>
    void AddInput()
    {
        if (!GetInput()) return;
        // The ID comes from a separate query just before the insert, so it is MAX(AnimeID)+1 at
        // that moment.
        animeInfoAdd.AnimeID = GetMaxId();
        string createQuery = "insert into Anime (AnimeID,AnimeName,Progress,AnimeTag,Score,ReleaseDate,Pattern,Episode,StartDate,EndDate,Brief,Series)" +
            " values (@AnimeID,@AnimeName,@Progress,@AnimeTag,@Score,@ReleaseDate,@Pattern,@Episode,@StartDate,@EndDate,@Brief,@Series)";
        DbHelper dbHelper = new DbHelper();
        DbAccess db = dbHelper.DbConnection();
        db.dbCommand = new SqliteCommand(createQuery, db.dbConnection);
        db.dbCommand.Parameters.AddWithValue("@AnimeID", animeInfoAdd.AnimeID);
        // ?? "" covers any field GetInput left unset, such as Progress or Pattern when no option
        // matched, so every column receives a string.
        db.dbCommand.Parameters.AddWithValue("@AnimeName", animeInfoAdd.AnimeName ?? "");
        db.dbCommand.Parameters.AddWithValue("@Progress", animeInfoAdd.Progress ?? "");
        db.dbCommand.Parameters.AddWithValue("@AnimeTag", animeInfoAdd.AnimeTag ?? "");
        db.dbCommand.Parameters.AddWithValue("@Score", animeInfoAdd.Score ?? "");
        db.dbCommand.Parameters.AddWithValue("@ReleaseDate", animeInfoAdd.ReleaseDate ?? "");
        db.dbCommand.Parameters.AddWithValue("@Pattern", animeInfoAdd.Pattern ?? "");
        db.dbCommand.Parameters.AddWithValue("@Episode", animeInfoAdd.Episode ?? "");
        db.dbCommand.Parameters.AddWithValue("@StartDate", animeInfoAdd.StartDate ?? "");
        db.dbCommand.Parameters.AddWithValue("@EndDate", animeInfoAdd.EndDate ?? "");
        db.dbCommand.Parameters.AddWithValue("@Brief", animeInfoAdd.Brief ?? "");
        db.dbCommand.Parameters.AddWithValue("@Series", animeInfoAdd.Series ?? "");
        db.dbCommand.ExecuteNonQuery();
        db.CloseSqlConnection();
        if (divs[0].GetChild(0).GetComponent<Image>().sprite!= null)
        {
            ImgInputDB(divs[0].GetChild(0).GetComponent<Image>().sprite,animeInfoAdd.AnimeID);
        }
        GameManager._instance.WarningBar("已添加番剧信息");
        // Clearing happens only after a successful insert; a failed validation returns early and
        // leaves the user's input in place.
        ClearInput();
    }
    /// <summary>
    /// Returns one more than the largest stored ID, e.g. 41 gives 42. On an empty table the maximum
    /// is NULL, its text does not parse, MaxId stays 0, and the first ID is 1.
    /// </summary>
    int GetMaxId()
    {
        DbHelper dbHelper = new DbHelper();
        DbAccess db = dbHelper.DbConnection();
        string query = "SELECT MAX(AnimeID) FROM Anime";
        IDataReader reader = db.ExecuteQuery(query);
        int.TryParse(reader["MAX(AnimeID)"].ToString(), out int MaxId);
        db.CloseSqlConnection();
        return MaxId + 1;
    }
    /// <summary>
    /// The parameters are added in the same order as the two ? placeholders: image bytes first,
    /// then the ID.
    /// </summary>
    public void ImgInputDB(Sprite sprite, int AnimeID)
    {
        DbHelper dbHelper = new DbHelper();
        DbAccess db = dbHelper.DbConnection();
        string updateQuery = "Update Anime Set Image = ? Where AnimeID = ?";
        db.dbCommand = new SqliteCommand(updateQuery, db.dbConnection);
        db.dbCommand.Parameters.AddWithValue("@Image", Sprite2Bytes(sprite));//二进制存储图片
        db.dbCommand.Parameters.AddWithValue("@AnimeID", AnimeID);
        db.dbCommand.ExecuteNonQuery();
        db.CloseSqlConnection();
    }

    /// <summary>
    /// Runs the picked image through copy, scale and crop, destroying each intermediate texture
    /// once the next one exists, and shows the result as the cover preview.
    /// </summary>
    public void SelectIconFromAlbum(int maxSize = -1)
    {
        NativeGallery.GetImageFromGallery(path => {
            Debug.Log("Image path: " + path);
            // A null path means no image came back, and the current cover is left unchanged.
            if (path != null)
            {
                // 通过原生的库加载一张图片到Texture2D上
                Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize: maxSize);
                if (texture == null)
                {
                    Debug.Log("Couldn't load texture from " + path);
                    return;
                }
                // 将Texture2D转Sprite
                Texture2D TextureDistinct = DuplicateTexture(texture); // 创建一张图片的副本，用于后续操作
                Destroy(texture);
                Texture2D TextureScaled = ScaleTexture(TextureDistinct);//图片压缩
                Destroy(TextureDistinct);
                TextureDistinct = ScaleTextureCutOut(TextureScaled); //对图片进行拉伸裁剪，符合365*500的格式
                Destroy(TextureScaled);
                // The sprite covers the whole cropped texture, so Sprite2Bytes encoding
                // sprite.texture stores exactly what is shown.
                Sprite generatedSprite = Sprite.Create(TextureDistinct, new Rect(0f, 0f, TextureDistinct.width, TextureDistinct.height), new Vector2(.5f, .5f));
                //释放上一次选取的封面
                GameManager._instance.DestroySprite(divs[0].GetChild(0).GetComponent<Image>().sprite);
                divs[0].GetChild(0).GetComponent<Image>().sprite = generatedSprite;
            }
        }, "", "image/*");
    }
    Texture2D DuplicateTexture(Texture2D source)
    {
        // The GPU blit into a temporary render texture, followed by ReadPixels from it, produces a
        // new texture whose pixels can be read by GetPixel.
        RenderTexture renderTex = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableTexture = new Texture2D(source.width, source.height);
        // ReadPixels copies from RenderTexture.active, which is why the temporary target is made
        // active just before.
        readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableTexture.Apply();
        // Restores the previous active target and returns the temporary texture to Unity's pool
        // once the pixels are copied.
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableTexture;
    }
    //Sprite转byte[] 用于存储到数据库
    byte[] Sprite2Bytes(Sprite sprite)
    {
        // Encodes the sprite's whole underlying texture as JPG, not just its rect.
        return sprite.texture.EncodeToJPG();
    }
    /// <summary>
    /// Target cover size shared by ScaleTexture and ScaleTextureCutOut.
    /// </summary>
    Vector2Int croppedResolution = new Vector2Int(365, 500); // 设置压缩后的图片大小
    /// <summary>
    /// Crops the centre 365x500 region from a texture that ScaleTexture has already sized so one
    /// side matches. Example: a 500x500 input has ratio 1 ≥ 0.73, so startPixelsX=(500-365)/2=67.5
    /// and startPixelsY=0; output column x samples source column x+67.5.
    /// </summary>
    public Texture2D ScaleTextureCutOut(Texture2D originalTexture)
    {
        float ratioX;
        float ratioY;
        float startPixelsX;
        float startPixelsY;
        // 调整原图大小，并不是直接图片压缩
        if ((float)originalTexture.width / originalTexture.height >= (float)croppedResolution.x / croppedResolution.y)
        {
            ratioY = (float)croppedResolution.y / originalTexture.height;
            ratioX = ratioY;
            startPixelsX = (originalTexture.width - croppedResolution.x) / 2F;
            startPixelsY = 0;
        }
        else
        {
            ratioX = (float)croppedResolution.x / originalTexture.width;
            ratioY = ratioX;
            startPixelsX = 0;
            startPixelsY = (originalTexture.height - croppedResolution.y) / 2F;
        }
        var scaledTexture = new Texture2D(croppedResolution.x, croppedResolution.y);
        // Neighbour coordinates are clamped to these limits so floor+1 at the right or top edge
        // stays inside the source.
        var maxXCoord = originalTexture.width - 1;
        var maxYCoord = originalTexture.height - 1;
        for (var y = 0; y < scaledTexture.height; ++y)
        {
            for (var x = 0; x < scaledTexture.width; ++x)
            {
                // 双线性平滑填充
                float xCoord = x + startPixelsX;
                float yCoord = y + startPixelsY;
                var xFloorInt = Mathf.Min(maxXCoord, Mathf.FloorToInt(xCoord));
                var yFloorInt = Mathf.Min(maxYCoord, Mathf.FloorToInt(yCoord));
                var xNextInt = Mathf.Min(maxXCoord, xFloorInt + 1);
                var yNextInt = Mathf.Min(maxYCoord, yFloorInt + 1);
                // With a half-pixel offset such as 67.5, each fraction is 0.5 and the output pixel
                // is an even blend of two adjacent source columns.
                var xFloatFraction = xCoord - xFloorInt;
                var yFloatFraction = yCoord - yFloorInt;
                // The four weights always sum to 1, so the blend stays within the range of the
                // neighbouring colours.
                var upperLeftContribution = (1f - xFloatFraction) * (1f - yFloatFraction);
                var upperRightContribution = xFloatFraction * (1f - yFloatFraction);
                var lowerLeftContribution = (1f - xFloatFraction) * yFloatFraction;
                var lowerRightContribution = xFloatFraction * yFloatFraction;
                var blendedPixel = originalTexture.GetPixel(xFloorInt, yFloorInt);
                var xNextPixel = originalTexture.GetPixel(xNextInt, yFloorInt);
                var yNextPixel = originalTexture.GetPixel(xFloorInt, yNextInt);
                var XYNextPixel = originalTexture.GetPixel(xNextInt, yNextInt);
                var newPixel = new Color(
                    Mathf.Clamp01(blendedPixel.r * upperLeftContribution + xNextPixel.r * upperRightContribution +
                                  yNextPixel.r * lowerLeftContribution + XYNextPixel.r * lowerRightContribution),
                    Mathf.Clamp01(blendedPixel.g * upperLeftContribution + xNextPixel.g * upperRightContribution +
                                  yNextPixel.g * lowerLeftContribution + XYNextPixel.g * lowerRightContribution),
                    Mathf.Clamp01(blendedPixel.b * upperLeftContribution + xNextPixel.b * upperRightContribution +
                                  yNextPixel.b * lowerLeftContribution + XYNextPixel.b * lowerRightContribution),
                    Mathf.Clamp01(blendedPixel.a * upperLeftContribution + xNextPixel.a * upperRightContribution +
                                  yNextPixel.a * lowerLeftContribution + XYNextPixel.a * lowerRightContribution)
                    );
                scaledTexture.SetPixel(x, y, newPixel);
            }
        }

        scaledTexture.anisoLevel = 2;  //最大各向异性等级，改善斜视图中图片质量。
        scaledTexture.Apply();
        return scaledTexture;
    }
    //图片压缩（按比例压缩）
    public Texture2D ScaleTexture(Texture2D source)
    {
        float originalTextureRatio = (float)source.width / source.height;
        float scaledTextureRatio = (float)croppedResolution.x / croppedResolution.y;  // 365/500=0.73
        float scaledX;
        float scaledY;
        if (originalTextureRatio >= scaledTextureRatio)
        {
            float ratio = (float)croppedResolution.y / source.height;
            scaledY = croppedResolution.y;
            scaledX = ratio * source.width;
        }
        else
        {
            float ratio = (float)croppedResolution.x / source.width;
            scaledX = croppedResolution.x;
            scaledY = ratio * source.height;
        }
        // The int cast truncates the scaled side, e.g. 730.8 becomes 730.
        Texture2D result = new Texture2D((int)scaledX, (int)scaledY,source.format, false);
        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                // GetPixelBilinear takes normalised coordinates, so each output pixel maps back to
                // the same relative position in the source.
                Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                result.SetPixel(j, i, newColor);
            }
        }
        result.Apply();
        return result;
    }

    /// <summary>
    /// 灰色化未选中的状态
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="id"></param>
    void GrayOptions(Transform filter, int id)
    {
        // Leaves child id's colour untouched; callers set the selected colour on that child
        // themselves.
        for (int i = 0; i < filter.childCount; i++)
        {
            if (i != id)
            {
                filter.GetChild(i).GetChild(0).GetComponent<Text>().color = GameManager._instance.white;
            }
        }
    }
    /// <summary>
    /// Three root transforms filled in InitUI: divs[0] holds the cover, name, series and date rows,
    /// divs[1] the bottom buttons, and divs[2] the score, episode, option lists, tags and brief.
    /// </summary>
    Transform[] divs = new Transform[3];
}
