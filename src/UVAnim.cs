/*
 * Plays a sprite sheet on this renderer's material by shrinking the texture to one cell and
 * stepping its offset through the cells at fps frames per second. Start picks a coroutine. With
 * repeat above zero, the cells play that many times and the component then removes itself;
 * otherwise they loop forever.
 */
using UnityEngine;
using System.Collections;

// UV Animation
class UVAnim : MonoBehaviour
{
    public int colCount =   4; // 横向格子数
    public int rowCount =   4; // 纵向格子数
    public int totalCells = 4;         // 总帧数

    public float fps = 24;

    public int rowNumber; // 设置开始的序列帧
    public int colNumber; // 设置开始的序列帧

    public int repeat;
    public bool destroyGameObjectAfterRepeat;

    private float sizeX;
    private float sizeY;
    

  void Start()
  {
    sizeX = 1.0f / colCount;
    sizeY = 1.0f / rowCount;

    GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(sizeX, sizeY));
    if (repeat > 0)
    {
        StartCoroutine(_DoAnim());
    }
    else
    {
        StartCoroutine(_DoAnimNoStop());
    }

  }

  IEnumerator _DoAnim()
  {
    WaitForSeconds step = new WaitForSeconds(1 / fps);
    int index = 0;
    while (repeat > 0)
    {
      SetSpriteAnimation(index);
      index++;
      if (index == totalCells) // 到了末尾则从头再来  
        {
            index = 0;
            repeat--;
        }
        yield return step;
    }
        // After the last pass the texture scale is set to zero. The component is then destroyed,
        // and the whole object too when destroyGameObjectAfterRepeat is set.
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", Vector2.zero);
        Destroy(this);
        if (destroyGameObjectAfterRepeat)
            Destroy(gameObject);
    }

    IEnumerator _DoAnimNoStop()
    {
        WaitForSeconds step = new WaitForSeconds(1 / fps);
        int index=0;
        while (true) // 无限循环
        {
            // The index advances before the first frame is shown, so the loop starts on cell 1.
            // totalCells must be positive or the modulo throws.
            index = (index + 1) % totalCells;
            SetSpriteAnimation(index);
            yield return step;
        }
    }

  void SetSpriteAnimation(int index)
  {
    // Cells run left to right, then row by row from the top, because texture offset y runs upward.
    // In a 4x4 sheet with no start cell, index 5 is column 1, row 1, giving offset (0.25, 0.5).
    int colIndex = index % colCount;
    int rowIndex = index / colCount;

    // Split into horizontal and vertical index
    Vector2 offset = new Vector2((colIndex + colNumber) * sizeX, 1 - sizeY - (rowIndex + rowNumber) * sizeY);

    // apply the new texture coordinates
    GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
  }
}
