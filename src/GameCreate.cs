/*
 * Bootstrap: loads the game prefab and attaches Game when Instance() is null, and creates a
 * RemoteCtrl object when none exists.
 */
using UnityEngine;
using LuaInterface;

public class GameCreate : MonoBehaviour
{
    void Awake()
    {
        if (Game.Instance() == null)
        {
            var game = ResourceMgr.LoadUIResources("Misc/Prefab/g_GameSingleton");
            game.AddComponent<Game>();
        }
        if ( RemoteCtrl.Instance == null )
        {
            GameObject remote = new GameObject("RemoteCtrl");
            remote.AddComponent<RemoteCtrl>();
        }

    }
}
