/*
 * Plain value records: one show's details as text fields with its image as raw bytes, and a
 * carousel item's slot index and order.
 */
using UnityEngine;

public struct AnimeInfo
{
    public int AnimeID;
    public string AnimeName;
    public string Progress;
    public string AnimeTag;
    public string Score;
    public string ReleaseDate;
    public string Pattern;
    public string Episode;
    public string StartDate;
    public string EndDate;
    public string Brief;
    public string Series;
    public byte[] Image;
}
public struct ItemData
{
    public int PosId;
    public int orderId;
}
