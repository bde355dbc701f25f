/*
 * Stores formation records in a Unity asset, kept in ascending id order with at most one record
 * per id, and exports single records as comma-separated lines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[CreateAssetMenu]
public class FormationProfile : ScriptableObject 
{

	
	[SerializeField]
	public List<corps_formation_data> list = new List<corps_formation_data>();
	
	
	void OnEnable() 
	{
		// Deserialized assets can arrive with a null list.
		if (list == null) 
		{
			list = new List<corps_formation_data>();
		}
	}
	
	public void create_new_libary()
    {
        list = new List<corps_formation_data>();
    }

	public void add_new_data (corps_formation_data data)
	{
		for(int i= 0; i <list.Count; i++)
        {
            corps_formation_data data_temp = list[i];
            // Inserts before the first larger id or replaces an equal id, so adding ids 5, 2, 5
            // leaves [2, 5] holding the second 5.
            if (data.id < data_temp.id)
            {
                list.Insert(i,data);
                log_data();
                return;
            }else if(data.id == data_temp.id)
            {
                list[i] = data;
                log_data();
                return;
            }
        }

        list.Add(data);
        log_data();
    }
	
	/// <summary>
	/// The nullable return means the record type is a struct; null signals no matching id, and a
	/// found record is returned as a copy.
	/// </summary>
	public corps_formation_data? get_data(int id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i].id == id)
            {
				return list[i];
            }
        }
		return null;
    }

    private void log_data()
    {
        for (int i = 0; i < list.Count; i++)
        {
            corps_formation_data data = list[i];
            Debug.Log( "id=" +data.id + "| data.type" + data.type + "| data.soldier_count" + data.soldier_count + "| data.postionList"
                + data.postionList + "| data.camera_params" + data.camera_params 
                + "| data.formation_params" + data.formation_params + "| data.prefab_path" + data.prefab_path + "| data.texture_path" + data.texture_path);
        }
    }

    // 读取时遵循index来获取相应的data值
    public string ExportCSVLine(int index)
    {
        StringBuilder sb = new StringBuilder();
        // Column order differs from log_data: soldier_count comes sixth, after formation_params;
        // index must be within the list.
        sb.AppendFormat("{0},{1},{2},{3},{4},{5},{6},{7}", list[index].id, list[index].type, list[index].postionList, list[index].camera_params
            , list[index].formation_params,list[index].soldier_count, list[index].prefab_path, list[index].texture_path);
        return sb.ToString();
    }
}
