/*
 * Wraps one SQLite connection and builds SQL text for reading, inserting, updating, deleting and
 * filtering rows. An instance is created with a connection string, or opened later with OpenDB,
 * and then each call builds a query string and hands it to ExecuteQuery. ExecuteQuery creates a
 * command on the shared connection and returns its reader. Values are bound as @p0, @p1 …
 * parameters, while table, column, operator and sort names are pasted into the text as given. The
 * latest command and reader are kept in fields so CloseSqlConnection can dispose them together
 * with the connection; each new query disposes the previous pair first.
 */
using UnityEngine;
using Mono.Data.Sqlite;
public class DbAccess
{

    /////////////////////////连接属性//////////////////////
    /// <summary>
    /// 初始连接
    /// </summary>
    /// <param name="connectionString"></param>
    public DbAccess(string connectionString)
    {
        OpenDB(connectionString);
    }

    //////////////////////////////Public//////////////////
    public SqliteConnection dbConnection;
    public SqliteCommand dbCommand;
    

    /// <summary>
    /// Holds the reader of the most recent query, as dbCommand holds its command; each new query
    /// disposes both before replacing them, and CloseSqlConnection disposes the latest pair.
    /// </summary>
    private SqliteDataReader reader;
    /// <summary>
    /// 构造函数
    /// </summary>
    public DbAccess()
    {


    }

    /// <summary>
    /// 打开数据库
    /// </summary>
    /// <param name="connectionString">连接字符串</param>
    public void OpenDB(string connectionString)
    {
        // Errors are logged, not thrown: if Open fails, dbConnection may still hold the unopened
        // connection, and later queries go through it.
        try
        {
            dbConnection = new SqliteConnection(connectionString);
            dbConnection.Open();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
    }
    /// <summary>
    /// 关闭数据库
    /// </summary>
    public void CloseSqlConnection()
    {
        // Releases the reader and command, then the connection, and resets each field to null so
        // a second call finds nothing to release.
        ReleaseQuery();
        if (dbConnection != null)
        {
            dbConnection.Close();
        }
        dbConnection = null;
    }

    /// <summary>
    /// 释放上一条查询的读取器和命令
    /// </summary>
    private void ReleaseQuery()
    {
        if (reader != null)
        {
            reader.Dispose();
        }
        reader = null;
        if (dbCommand != null)
        {
            dbCommand.Dispose();
        }
        dbCommand = null;
    }


    /// <summary>
    /// 创建查询
    /// </summary>
    /// <param name="sqlQuery">查询字符串</param>
    /// <returns></returns>
    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        // Exceptions are only logged, and a failed query returns null.
        try
        {
            ReleaseQuery();
            dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = sqlQuery;
            reader = dbCommand.ExecuteReader();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());

        }
        return reader;
    }

    /// <summary>
    /// 创建带参数的查询，参数名为 @p0, @p1 ...
    /// </summary>
    /// <param name="sqlQuery">查询字符串</param>
    /// <param name="parameters">参数值</param>
    /// <returns></returns>
    private SqliteDataReader ExecuteQuery(string sqlQuery, string[] parameters)
    {
        try
        {
            ReleaseQuery();
            dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = sqlQuery;
            for (int i = 0; i < parameters.Length; i++)
            {
                // Placeholder names follow the array index, so parameters[2] binds @p2; a null
                // value is bound as an empty string, not as SQL NULL.
                dbCommand.Parameters.AddWithValue("@p" + i, parameters[i] ?? "");
            }
            reader = dbCommand.ExecuteReader();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());

        }
        return reader;
    }


    /// <summary>
    /// 查询整个数据表
    /// </summary>
    /// <param name="tableName">查询数据表名称</param>
    /// <param name="field">用于排序的字段</param>
    /// <returns></returns>
    public SqliteDataReader ReadFullTable(string tableName, string field)
    {
        string query;
        // tableName and field go into the text verbatim, so field may carry a direction, e.g. "id
        // DESC".
        query = "SELECT * FROM " + tableName + " ORDER BY " + field;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 构建插入命令
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="values">插入的值</param>
    /// <returns></returns>
    public SqliteDataReader InsertInto(string tableName, string[] values)
    {
        string query;
        // No column list is given, so values must cover every column in table order; three values
        // give VALUES (@p0, @p1, @p2). At least one value is needed, since @p0 is always written.
        query = "INSERT INTO " + tableName + " VALUES (@p0";
        for (int i = 1; i < values.Length; i++)
        {
            query += ", @p" + i;
        }
        query += ")";
        Debug.Log(query);
        return ExecuteQuery(query, values);
    }

    /// <summary>
    /// 构建更新命令
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="cols">查询的字段名称</param>
    /// <param name="colsvalues">更换的值</param>
    /// <param name="selectkey">条件字段名称</param>
    /// <param name="selectvalue">条件字段名称对应值</param>
    /// <returns></returns>
    public SqliteDataReader UpdateInto(string tableName, string[] cols, string[] colsvalues, string selectkey, string selectvalue)
    {
        string query;
        string[] parameters = new string[colsvalues.Length + 1];
        // cols and colsvalues pair by index and the key value takes the next index: cols {name,
        // score}, values {"A", "9"}, key id = "3" gives SET name = @p0, score =@p1 WHERE id = @p2
        // with parameters {"A", "9", "3"}.
        query = "UPDATE " + tableName + " SET " + cols[0] + " = @p0";
        parameters[0] = colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =@p" + i;
            parameters[i] = colsvalues[i];
        }
        query += " WHERE " + selectkey + " = @p" + colsvalues.Length + " ";
        parameters[colsvalues.Length] = selectvalue;
        Debug.Log(query);
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 构建多个条件更新命令
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="cols">查询的字段名称</param>
    /// <param name="colsvalues">更换的值</param>
    /// <param name="selectkey">多个条件的字段名称</param>
    /// <param name="selectvalue">多个条件的字段名称对应值</param>
    /// <returns></returns>
    public SqliteDataReader UpdateIntoCols(string tableName, string[] cols, string[] colsvalues, string[] selectkey, string[] selectvalue)
    {
        string query;
        string[] parameters = new string[colsvalues.Length + selectkey.Length];
        query = "UPDATE " + tableName + " SET " + cols[0] + " = @p0";
        parameters[0] = colsvalues[0];
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += ", " + cols[i] + " =@p" + i;
            parameters[i] = colsvalues[i];
        }
        // Condition placeholders continue after the SET ones: two SET columns and two keys number
        // the keys @p2 and @p3, joined with and, so every condition must match.
        int offset = colsvalues.Length;
        query += " WHERE " + selectkey[0] + " = @p" + offset + " ";
        parameters[offset] = selectvalue[0];
        for (int i = 1; i < selectkey.Length; i++)
        {
            query += "and " + selectkey[i] + " =@p" + (offset + i) + " ";
            parameters[offset + i] = selectvalue[i];
        }
        return ExecuteQuery(query, parameters);
    }

    /// <summary>
    /// 删除数据命令
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="cols">指定列</param>
    /// <param name="colsvalues">指定列值</param>
    /// <returns></returns>
    public SqliteDataReader Delete(string tableName, string[] cols, string[] colsvalues)
    {
        string query;

        // Pairs are joined with or, so a row matching any one column-value pair is deleted; the
        // length of colsvalues decides how many entries of cols are read.
        query = "DELETE FROM " + tableName + " WHERE " + cols[0] + " = @p0";
        for (int i = 1; i < colsvalues.Length; i++)
        {
            query += " or " + cols[i] + " = @p" + i;
        }

        return ExecuteQuery(query, colsvalues);
    }

    /// <summary>
    /// 构建查询命令
    /// </summary>
    /// <param name="tableName">数据表名称</param>
    /// <param name="items">要查询的列</param>
    /// <param name="col">条件</param>
    /// <param name="operation">条件运算</param>
    /// <param name="values">条件值</param>
    /// <param name="field">排序字段</param>
    /// <returns></returns>
    public SqliteDataReader SelectWhere(string tableName, string[] items, string[] col, string[] operation, string[] values, string field)
    {
        // Mismatched array lengths throw before any SQL is built or run, unlike query errors,
        // which are only logged.
        if (col.Length != operation.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }
        if (operation.Length != values.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }

        string query;
        query = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            query += ", " + items[i];
        }
        // operation sits between column and placeholder with no spaces, so symbols such as = or >
        // work, while word operators need their own spaces; col must have at least one entry.
        query += " FROM " + tableName + " WHERE " + col[0] + operation[0] + "@p0 ";
        for (int i = 1; i < col.Length; i++)
        {
            query += " AND " + col[i] + operation[i] + "@p" + i + " ";
        }
        query += " ORDER BY " + field;
        return ExecuteQuery(query, values);
    }

    public SqliteDataReader SelectFullWhere(string tableName,string[] col, string[] operation, string[] values, string field = "")
    {
        if (col.Length != operation.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }
        if (operation.Length != values.Length)
        {
            throw new SqliteException("col.Length != operation.Length != values.Length");
        }

        string query;
        query = "SELECT *";
        query += " FROM " + tableName + " WHERE " + col[0] + operation[0] + "@p0 ";
        for (int i = 1; i < col.Length; i++)
        {
            query += " AND " + col[i] + operation[i] + "@p" + i + " ";
        }
        // ORDER BY is added only for a non-empty field, so with the default the rows come back in
        // whatever order SQLite yields them.
        if (field.Length!=0)
        {
            query += " ORDER BY " + field;
        }
        
        return ExecuteQuery(query, values);
    }

}
