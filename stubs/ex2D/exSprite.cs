// Stand-in for ex2D's exSprite: a sprite that draws nothing and keeps its tint color. Its renderer
// (MeshRenderer + MeshFilter, as the real plug-in builds) is put on the object by the host.
using UnityEngine;

public class exSprite : MonoBehaviour
{
	public Color color = Color.white;
}
