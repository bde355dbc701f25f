// Stand-in for NGUI's UIFont, a bitmap font that labels can use. Only its name is read; labels
// measure text from their font size.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
