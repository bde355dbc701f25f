/*
 * Empty component in the TiledMap namespace; attaching it adds no behaviour.
 */
using UnityEngine;
using TiledMap;

namespace TiledMap
{
    public class TiledDebugDrawer : MonoBehaviour
    {
    }
}
