/*
 * Pressing D samples terrain heights on a 61 by 61 grid over 50 by 50 units by casting rays
 * straight down. It then writes the grid as 2 by 2 OBJ mesh chunks of 31 by 31 vertices each.
 * Neighbouring chunks share their boundary row or column of vertices.
 */
using UnityEngine;
using System.IO;
using System.Globalization;

public class DividTerrain : MonoBehaviour
{
    private const int m_nDividPoints = 61;
    private const int m_nDividCells = 60;
    private const int m_nParts = 2;

    private float m_fTerrainWidth = 50;
    private float m_fRayHeight = 100;

    /// <summary>
    /// The grid is row-major: index i * 61 + j holds the point at x = j * step and z = i * step.
    /// </summary>
    private Vector3[] m_kVertices = new Vector3[m_nDividPoints * m_nDividPoints];

	void Start ()
    {        
	}
	
	void Update ()
    {
        if (Input.GetKeyUp(KeyCode.D))
        {
            initVertices();
            hitTest();
            divide();
        }
    }

    private void initVertices()
    {
        // 60 cells over 50 units gives a step of about 0.833 between points.
        float step = m_fTerrainWidth / m_nDividCells; 
        for (int i = 0; i < m_nDividPoints; ++i)
        {
            for (int j = 0; j < m_nDividPoints; ++j)
            {
                m_kVertices[i * m_nDividPoints + j] = new Vector3(j * step, m_fRayHeight, i * step);
            }
        }
    }
    private void hitTest()
    {
        for (int i = 0; i < m_kVertices.Length; ++i)
        {
            Ray ray = new Ray(m_kVertices[i], Vector3.down);
            RaycastHit info;
            // Rays start at height 100 and may travel up to 1000 units, taking the first collider
            // they meet; a miss sets the height to 0.
            if (Physics.Raycast(ray, out info, 1000))
            {
                m_kVertices[i].y = info.point.y;
            }
            else
            {
                m_kVertices[i].y = 0;
            }
            Debug.DrawLine(ray.origin, info.point);            
        }
    }

    private void divide()
    {
        for(int i = 0; i < m_nParts; ++i)
        {
            for(int j = 0; j < m_nParts; ++j)
            {
                getChunkVetices(i, j);
            }
        }
    }

    private void getChunkVetices(int nChunkRow, int nChunkColum)
    {
        Debug.Log("getChunkVertices: " + nChunkRow + "," + nChunkColum);

        int nStartRow, nEndRow, nStartColum, nEndColum;

        //第一块：0-30,0-30; 第二块：30-60，30-60
        const int edges = 31;
        const int parts = edges - 1;

        // Chunk (1,0) covers grid rows 30 to 60 and columns 0 to 30, so row 30 is shared with
        // chunk (0,0).
        nStartRow = nChunkRow * parts;
        nEndRow = nStartRow + parts;

        nStartColum = nChunkColum * parts;
        nEndColum = nStartColum + parts;

        Debug.Log(nStartRow + ", " + nEndRow + ", " + nStartColum + ", " + nEndColum);

        string strVertices = string.Empty;

        //生成顶点
        for (int i = nStartRow; i <= nEndRow; ++i)
        {
            for (int j = nStartColum; j <= nEndColum; ++j)
            {
                Vector3 pos = m_kVertices[i * m_nDividPoints + j];
                strVertices += string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", pos.x, pos.y, pos.z);
            }
        }

        //生成纹理
        for (int i = nStartRow; i <= nEndRow; ++i)
        {
            for (int j = nStartColum; j <= nEndColum; ++j)
            {
                Vector2 uv = new Vector2();
                uv.x = (float)j / (edges - 1);
                uv.y = (float)i / (edges - 1);
                strVertices += string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n", uv.x, uv.y);
            }
        }

        //生成三角形面，逆时针顺序
        for (int i = 0; i < parts; ++i)
        {
            for (int j = 0; j < parts; ++j)
            {
                //左下，右下，右上，左上
                int p1 = i * edges + j + 1;
                int p2 = (i + 1) * edges + j + 1;
                int p3 = (i + 1) * edges + (j + 1) + 1;
                int p4 = i * edges + (j + 1) + 1;

                strVertices += "f " + p1 + "/" + p1 + " " + p2 + "/" + p2 + " " + p3 + "/" + p3 + " " + p4 + "/" + p4 + "\n";
            }
        }
        
        strVertices += "\n";  

        // The file name joins the row and column digits, so chunk (1,0) writes 10.obj; the folder
        // must already exist or StreamWriter throws.
        StreamWriter sw = new StreamWriter("c:/obj/" + nChunkRow.ToString() + nChunkColum.ToString() + ".obj");
        sw.Write(strVertices);
        sw.Close();
    }
}
