/*
 * Photographs a square area tile by tile from a top-down orthographic camera. Each P key press
 * moves the camera to the next cell of a 4x4 grid, and OnPostRender saves a PNG once per new cell.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;


public class  UT_SnapShot : MonoBehaviour 
{
	float    		m_fMaxX = 50;
	float 			m_fPartWidth;
	float 			m_fHalfPartWidth;
	readonly int 	m_nParts = 4;
	readonly float  m_fCamHeight = 20;
	
	/// <summary>
	/// The array is fixed at 4 by 4, so m_nParts cannot be raised without resizing it.
	/// </summary>
	Vector3[,] 		m_SnapPos = new Vector3[4, 4];
	
	int 		   	m_nCurC = -1;
	
	int             m_nCurR = 0;
	
	Texture2D       m_kText2D;
	
	int m_nFinishedC = -1;
	
	int m_nFinishedR = -1;

	void Start () 
	{
		Screen.SetResolution(1024, 1024, false);
		m_kText2D = new Texture2D(1024, 1024);

		m_fPartWidth = m_fMaxX / m_nParts;

		m_fHalfPartWidth = m_fPartWidth * 0.5f;

		// Half a cell width, 6.25, so the visible height spans exactly one 12.5-unit cell.
		this.GetComponent<Camera>().orthographicSize = (m_fMaxX / m_nParts) / 2.0f;

		for (int x=0; x<m_nParts; ++x)
        {
            for (int z=0; z<m_nParts; ++z)
			{
				// For example, [0,0] sits at (6.25, 20, 6.25) and [3,3] at (43.75, 20, 43.75).
				m_SnapPos[x, z] = new Vector3(x*m_fPartWidth + m_fHalfPartWidth, m_fCamHeight, z*m_fPartWidth + m_fHalfPartWidth);
			}
        }

	}
	
	IEnumerator Snap(string strFile)
	{
		yield return new WaitForSeconds(0.2f);
        saveToPng(strFile);
	}

	void Update ()
	{

		if(Input.GetKeyUp (KeyCode.P))
		{	
			// The column advances first and then wraps to the next row, so starting from column -1
			// the first press lands on [0,0]. After [3,3] the indices are clamped back, so later
			// presses keep aiming at the last cell.
			if(m_nCurC<m_nParts - 1)
				m_nCurC ++;
			else
			{
				m_nCurR++;
				m_nCurC = 0;
			}
			if(m_nCurR>=m_nParts)
			{
                Debug.Log("finished!!!!");
                m_nCurR = m_nParts - 1;
                m_nCurC = m_nParts - 1;
            }
                        this.GetComponent<Camera>().transform.position = m_SnapPos[m_nCurR, m_nCurC];

        }

    }

    void saveToPng(string strFile)
    {
        Application.CaptureScreenshot(strFile);

        Debug.Log(strFile);
    }
	
	void OnPostRender () 
	{
		// Saves only when the cell has changed since the last save. Because the start state
		// differs, the first frame is also saved, under row 0 and column -1.
		if(m_nFinishedC != m_nCurC || m_nFinishedR != m_nCurR)
		{
			m_kText2D.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
			m_kText2D.Apply();
			byte[] bytes = m_kText2D.EncodeToPNG();
			File.WriteAllBytes("c:/png/" + m_nCurR + "" + m_nCurC + "_" + ".png", bytes);
			
			
			saveToPng("c:/png/" + m_nCurR + "" +  m_nCurC + ".png");
			
			m_nFinishedC = m_nCurC;
			
			m_nFinishedR = m_nCurR;
			
		}

	}
}
