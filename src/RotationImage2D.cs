/*
 * Builds a looping carousel from sprites and strings. Start clones one item per sprite,
 * CalculatePos precomputes one slot (x, scale, order) per item, and SetItemData places each item
 * in its slot. Change shifts every item's PosId and moves the item to the slot it now names. Items
 * call Change back, and a coroutine started in OnEnable (stopped in OnDisable) calls it every
 * five seconds.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

public class RotationImage2D : MonoBehaviour
{
    /// <summary>
    /// 样板预制体
    /// </summary>
    public GameObject image_;

    /// <summary>
    /// item的大小
    /// </summary>
    public Vector2 itemSize;

    /// <summary>
    /// 图片源
    /// </summary>
    public Sprite[] sprites;

    /// <summary>
    /// 文字源
    /// </summary>
    public string[] strings;

    /// <summary>
    /// 偏移
    /// </summary>
    public float offset;

    /// <summary>
    /// 最前面显示的物体的尺寸
    /// </summary>
    public float spriteMaxScale = 1;

    /// <summary>
    /// 最中间显示的物体的尺寸
    /// </summary>
    public float spriteMinScale = 0.5f;

    /// <summary>
    /// 图片数量
    /// </summary>
    private int count
    {
        // strings must be at least this long, since Create reads strings[i] for each sprite.
        get { return sprites.Length; }
    }

    /// <summary>
    /// 计算物体应该放的位置
    /// </summary>
    private List<ItemPosData> posDatas;

    /// <summary>
    /// 生成的item实例
    /// </summary>
    private List<RotationImageItem> itemList;

    /// <summary>
    /// 实时刷新用的数据缓存
    /// </summary>
    private List<ItemData> itemDatas;

    /// <summary>
    /// 判断上一次拖拽方向
    /// </summary>
    public bool lastDragRight = true;

    void Start()
    {
        posDatas = new List<ItemPosData>();
        itemList = new List<RotationImageItem>();
        itemDatas = new List<ItemData>();

        //生成样板
        Create();
        //计算位置
        CalculatePos();
        //设置物体位置
        SetItemData();
    }

    private void OnEnable()
    {
        // 启动协程并传递要执行的函数
        StartCoroutine(ExecuteFunctionAfterDelay());
    }

    private void OnDisable()
    {
        // 组件被禁用时协程不会自动停止，停止后由OnEnable重新启动
        StopAllCoroutines();
    }

    /// <summary>
    /// The loop can start before Start on first enable, but the first Change waits five seconds, by
    /// which time Start has built the lists.
    /// </summary>
    private IEnumerator ExecuteFunctionAfterDelay()
    {
        while (true)
        {
            // 等待 5 秒
            yield return new WaitForSeconds(5f);

            // lastDragRight is never changed in this class. While it is true the auto-step passes
            // -1; otherwise it passes +1.
            if(lastDragRight==true)
            {
                Change(-1);
            }
            else
            {
                Change(1);
            }
        }
    }

    /// <summary>
    /// 创建一个用来克隆的模板
    /// </summary>
    /// <returns></returns>
    public GameObject CreateTemplate()
    {
        // The added RotationImageItem is carried into the clone that Create makes from this copy,
        // and Create then destroys the copy.
        GameObject go = Instantiate(image_);
        go.AddComponent<RotationImageItem>();
        return go;
    }

    /// <summary>
    /// 生成克隆品
    /// </summary>
    public void Create()
    {
        RotationImageItem item = null;
        for (int i = 0; i < count; i++)
        {
            GameObject go = CreateTemplate();
            item = Instantiate(go).GetComponent<RotationImageItem>();
            item.SetParent(transform);
            item.SetSprite(sprites[i]);
            item.SetText(strings[i]);
            item.SetAction(Change);
            item.SetRect(itemSize);
            itemList.Add(item);

            //修改颜色。第一个颜色固定，其他都隐藏
            item.GetComponent<Image>().color = new Vector4(1, 1, 1, i == 0 ? 1 : 0);
            // The prefab must have an Image as child 0 and a Text as child 1.
            item.transform.GetChild(0).GetComponent<Image>().color = new Vector4(0, 0, 0, i == 0 ? 1 : 0);
            item.transform.GetChild(1).GetComponent<Text>().color = new Vector4(0.8627451f, 0.8627451f, 0.8627451f, i == 0 ? 1 : 0);
            Destroy(go);
        }
    }

    /// <summary>
    /// 先无限循环，图片下标防止溢出运算
    /// </summary>
    /// <param name="symbol"> >0:右，<=0:左</param>
    public void Change(float symbol)
    {
        // This is the overload items receive as an Action<float>. Any value above 0 becomes +1;
        // zero or below becomes -1.
        Change(symbol > 0 ? 1 : -1);

    }

    /// <summary>
    /// 先无限循环，图片下标防止溢出运算
    /// </summary>
    /// <param name="symbol"> >0:右，<0:左</param>
    public void Change(int symbol)
    {
        // All ids are shifted before any position is applied. Each PosId must stay within 0 to
        // count-1 to index posDatas.
        foreach (RotationImageItem item in itemList)
            item.ChangeID(symbol, count);

        for (int i = 0; i < posDatas.Count; i++)
        {
            itemList[i].SetItemPos(posDatas[itemList[i].PosId]);
        }

    }

    /// <summary>
    /// 计算物体信息
    /// </summary>
    public void CalculatePos()
    {
        //整体长度，指的是:(物品尺寸.x + 偏移) * 物体数
        float length = (offset + itemSize.x) * sprites.Length;

        float ratio = 0;//比例
        // Slots are spread evenly over ratios 0 to 1; with 4 sprites the ratios are 0, 0.25, 0.5
        // and 0.75.
        float step = 1 / (float)count;//步长

        for (int i = 0; i < count; i++)
        {
            #region 计算临时数值信息，为初始化物体信息提取简化数据

            //创建一个数据模型用来转换轮播的数据
            ItemData data = new ItemData();
            data.PosId = i;
            itemList[i].PosId = i;
            itemDatas.Add(data);

            //设定当前物体应该处于的x位置
            float x = GetX(ratio, length);

            //获取当前物体应该处于的物体的尺寸|最大尺寸|最小尺寸
            float scale = GetScale(ratio, spriteMaxScale, spriteMinScale);

            //创建一个当前物体对应比列最大最小尺寸的数据结构
            ItemPosData itemPosData = new ItemPosData();

            itemPosData.x = x;
            itemPosData.scale = scale;
            posDatas.Add(itemPosData);

            ratio = ratio + step;

            #endregion
        }

        // 将 itemDatas 根据 Scale 升序排列
        itemDatas = itemDatas.OrderBy(u => posDatas[u.PosId].scale).ToList();

        // Slots are sorted by scale, so the smallest-scale slot gets order 0. With scales 1, 0.75,
        // 0.5 and 0.75, slot 2 gets order 0, slots 1 and 3 get 1 and 2 (the stable sort keeps them
        // in order), and slot 0 gets 3.
        for (int i = 0; i < itemDatas.Count; i++)
        {
            posDatas[itemDatas[i].PosId].order = i;
        }
    }

    /// <summary>
    /// 设置物体数据
    /// </summary>
    public void SetItemData()
    {
        //设置物体的数据
        for (int i = 0; i < posDatas.Count; i++)
        {
            itemList[i].SetInitPos(posDatas[i]);
        }

    }

    /// <summary>
    /// 获取当前物体应该处于的x位置
    /// </summary>
    /// <param name="ratio"></param>
    /// <returns></returns>
    public float GetX(float ratio, float length)
    {
        // An out-of-range ratio logs an error and returns x 0. Example: 4 items of width 100 with
        // offset 20 give a length of 480. Ratios 0, 0.25, 0.5 and 0.75 then map to x 0, 120, 0 and
        // -120.
        if (ratio < 0 || ratio > 1)
        {
            Debug.LogError("比列必须在0-1之间");
            return 0;
        }
        //去除长度得到数值
        if (ratio >= 0 && ratio < 0.25f)
            return ratio * length;
        else if (ratio >= 0.25f && ratio < 0.75)
            return (0.5f - ratio) * length;
        else
            return (ratio - 1) * length;
    }

    /// <summary>
    /// 设置物体的尺寸:目前使用的是两段式的设置方式
    /// </summary>
    /// <param name="ratio">比例</param>
    /// <param name="max">最大尺寸</param>
    /// <param name="min">最小尺寸</param>
    public float GetScale(float ratio, float max, float min)
    {
        //得到动画比例
        float animRatio = (max - min) / 0.5f;

        // Scale falls linearly from max at ratio 0 to min at 0.5, then rises again toward max.
        // With max 1 and min 0.5, ratios 0, 0.25, 0.5 and 0.75 give 1, 0.75, 0.5 and 0.75.
        if (ratio > 1 || ratio < 0)
        {
            Debug.LogError("比列必须在0-1之间");
            return 0;
        }
        //0~0.5
        if (ratio < 0.5)
            return max - ratio * animRatio;
        else
            return max - (1 - ratio) * animRatio;
    }

}
