/*
 * At startup, swaps each listed material's unsupported shader for the shader named at the same
 * index in ShaderNames.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxMaterialCollection : MonoBehaviour
{
    public List<Material> Materials = new List<Material>();
    public List<string> ShaderNames = new List<string>();

#region System functions
    void Awake()
    {
        for( int i = 0; i < Materials.Count; ++i )
        {
            Material mat = Materials[ i ];
            // ShaderNames needs an entry for every material index.
            if( !mat.shader.isSupported )
            {
                mat.shader = Shader.Find( ShaderNames[ i ] );
            }
        }
    }
#endregion
}
