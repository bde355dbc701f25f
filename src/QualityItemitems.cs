/*
 * Switches groups of scene objects on or off for the current quality level. A group is shown when
 * the current level's enum value is at least the group's level, and hidden otherwise. NotSupport
 * counts as Low. Groups are handled in array order, so an object listed in several groups ends up
 * in the state set by the last of them.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class QualityItem
{
	public GameObject[] gameobjects = new GameObject[0];
	public QualityLevel quality = QualityLevel.Medium;
}

public class QualityLevelSetter : QualitySetterBehavior
{
	public QualityItem[] qualitySetters = new QualityItem[0];

	public override void UseQualityLevel(QualityLevel currentQuality) 
	{	
		if(currentQuality ==  QualityLevel.NotSupport)currentQuality =  QualityLevel.Low;
		for( int i = 0, size = qualitySetters.Length; i < size; ++i) 
		{		
			// Example: at Medium, a High group is hidden and a Low group is shown.
			if(currentQuality >= qualitySetters[i].quality) 
			{
				for( int j = 0, size2 = qualitySetters[i].gameobjects.Length; j < size2; ++j) 
				{
					// Null entries, for example destroyed objects, are skipped, so a stale array
					// does not throw.
					if (qualitySetters [i].gameobjects [j] == null)
						continue;
					
					if (!qualitySetters [i].gameobjects [j].activeSelf) {
						qualitySetters [i].gameobjects [j].SetActive (true);
					}
				}
			}
			else 
			{
				for( int j = 0, size2 = qualitySetters[i].gameobjects.Length; j < size2; ++j) 
				{
					if (qualitySetters [i].gameobjects [j] == null)
						continue;
					
					qualitySetters [i].gameobjects [j].SetActive (false);

					if (qualitySetters [i].gameobjects [j].activeSelf) {
						qualitySetters [i].gameobjects [j].SetActive (false);
					}
				}
			}
		}
	}
}
