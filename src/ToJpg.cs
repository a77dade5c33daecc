/*
 * Reads every Anime row's AnimeID and Image blob once at start. Each non-empty blob is decoded
 * into a texture and written back as JPEG bytes over the same row. Afterwards it closes the
 * connection and prints how many rows were converted. One DbAccess from DbHelper serves both the
 * read and every update.
 */
using UnityEngine;
using Mono.Data.Sqlite;

public class ToJpg : MonoBehaviour
{

    void Start()
    {
        int count=0;
        DbHelper dbHelper = new DbHelper();
        DbAccess dbAccess = dbHelper.DbConnection();
        SqliteDataReader sqlR;
        string sqlQuery = "SELECT AnimeID,Image FROM Anime";
        sqlR = dbAccess.ExecuteQuery(sqlQuery);
        while (sqlR.Read())
        {
            int AnimeID = int.Parse(sqlR["AnimeID"].ToString());
            byte[] Image = sqlR["Image"] as byte[];
            if (Image!=null&&Image.Length!=0)
            {
                Texture2D texture2D = BytesToTexture(Image);
                string updateQuery = "Update Anime Set Image = ? Where AnimeID = ?";
                dbAccess.dbCommand = new SqliteCommand(updateQuery, dbAccess.dbConnection);
                // The values are added in the same order as the two ? placeholders, Image first
                // and then AnimeID.
                dbAccess.dbCommand.Parameters.AddWithValue("@Image",Texture2Bytes(texture2D));
                dbAccess.dbCommand.Parameters.AddWithValue("@AnimeID",AnimeID);
                dbAccess.dbCommand.ExecuteNonQuery();
                Destroy(texture2D);
                count+=1;
            }
        }
        dbAccess.CloseSqlConnection();
        print("已转换"+count.ToString());
    }

    Texture2D BytesToTexture(byte[] input)
    {
        // LoadImage resizes the texture to the decoded image, so 350x480 is only a starting size.
        Texture2D texture2D = new Texture2D(350, 480);
        texture2D.LoadImage(input);
        return texture2D;
    }

    byte[] Texture2Bytes(Texture2D texture)
    {
        return texture.EncodeToJPG();
    }

}
