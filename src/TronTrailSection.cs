using UnityEngine;
/// <summary>
/// One trail sample; both constructors leave upDir at zero.
/// </summary>
class TronTrailSection {
	public Vector3 point; // position of this section
	public Vector3 upDir; // vector towards up
	public float time; // time this section was created
	public TronTrailSection() {}
	public TronTrailSection(Vector3 p, float t) {
		point = p;
		time = t;
	}
}
