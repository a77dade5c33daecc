/*
 * Fades a popup's grey image and child label, then destroys it. Alpha starts at 360 and drops by
 * alphaSpeed per second; colors apply only from 210 down, so at 200 the first 0.75 s shows no
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Warning : MonoBehaviour
{
    private float imgAlpha = 360;
    public int alphaSpeed = 200;

    void Update()
    {
        if(imgAlpha >= 30)
        {
            imgAlpha -= alphaSpeed * Time.deltaTime;
            if (imgAlpha <= 210)
            {
                GetComponent<Image>().color = new Color(80 / 255.0f, 80 / 255.0f, 80 / 255.0f, imgAlpha / 255.0f);
                transform.GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, imgAlpha / 255.0f);
            }
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }
}
