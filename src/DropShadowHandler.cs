/*
	This script pojects a "blob shadow" of a given object onto
	a sorrounding plane. The large raycast distance ensures an
	equal dark shadow on different scaled planes.
*/

using UnityEngine;

public class DropShadowHandler : MonoBehaviour {
	//select in Inspector
	public Material shadowMaterial;
	public string recieverLayerName = "<Enter a Layer Name>";
	public float shadowSize = .1f;
	public float aspect = 1f;
	public bool autoSize = true;
	public float distanceMin = .1f;
	public float distanceMax = 2.8f;
	
	//fixed
	private float distanceRange;
	private int recieverLayerMask;
	private string intensityName = "_Intensity";
	
	GameObject _shadowCaster;
	RaycastHit rayHit;
	MeshFilter meshFilter;
	Vector3 tmpVec3;
	
	void Awake () {
		//create layer mask of raycast layer
		recieverLayerMask = LayerMask.NameToLayer(recieverLayerName);
		if(recieverLayerMask==-1) {
			throw new System.Exception("DropShadow Script: Layername not existent");
		} else {
			recieverLayerMask = 1<<recieverLayerMask;
		}

		//create shadow plane
		meshFilter = gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		renderer.castShadows = renderer.receiveShadows = false;
		renderer.material = shadowMaterial;
		// The material must expose _Intensity, because it is written every frame.
		if(!renderer.material.HasProperty(intensityName)) {
			throw new System.Exception("DropShadow Script: Assigned Shadow Material doesn't have 'Intensity' property");
		}
		
		// Cached for the intensity formula, so distanceMax must be greater than distanceMin.
		distanceRange = distanceMax - distanceMin;
		meshFilter.mesh = CreatePlaneMesh(shadowSize, aspect);
		
		//auto set shadowCaster
		shadowCaster = gameObject;
	}
	
	void LateUpdate () {
		// project the shadow on the reciever layer
		if (_shadowCaster != null) {
			// The ray only reaches distanceMax. If nothing on the receiver layer is hit, the
			// shadow keeps its last pose and intensity.
			if(Physics.Raycast(_shadowCaster.transform.position, Vector3.down, out rayHit, distanceMax, recieverLayerMask)) {
				tmpVec3 = _shadowCaster.transform.position;			//get shadowCaster world position as temporary Vector3
				tmpVec3.y -= rayHit.distance;						//change position of tmpVec3 to plane position if point below shadowCaster
				transform.position = tmpVec3;							//set shadow position
				// The shadow stays flat regardless of the caster's rotation.
				transform.rotation = Quaternion.identity;
				// Intensity is 1 at distanceMin or closer and 0 at distanceMax. With defaults, a
				// hit at 1.45 gives 0.5.
				renderer.material.SetFloat(intensityName, 1-(Mathf.Clamp(rayHit.distance, distanceMin, distanceMax)-distanceMin)/distanceRange);
			}
		} else {
			// Without a caster the object deactivates itself, which also stops LateUpdate.
			enableShadow = false;
		}
	}
	
	public bool enableShadow {
		get {
			return gameObject.activeSelf;
		}
		set {
			if (_shadowCaster != null) {
				gameObject.SetActive(value);
			} else {
				gameObject.SetActive(false);
			}
		} 
	}
	
	public GameObject shadowCaster {
		get {
			return _shadowCaster;
		}
		set {
			if (value != null && autoSize && value.GetComponent<MeshFilter>()) {
				Mesh casterMesh = value.GetComponent<MeshFilter>().mesh;
				
				// Width comes from the caster's mesh bounds times its local X scale only. Parent
				// scaling is not included.
				shadowSize = casterMesh.bounds.size.x * value.transform.localScale.x;
				meshFilter.mesh.Clear();
				meshFilter.mesh = CreatePlaneMesh(shadowSize, aspect);
			}
			_shadowCaster = value;
		}
	}
	
	/// <summary>
	/// size is the half-width along X and size/aspect the half-depth along Z. For example, 0.1 with
	/// aspect 2 spans 0.2 by 0.1 in the XZ plane.
	/// </summary>
	private Mesh CreatePlaneMesh(float size, float aspect) {
		Mesh floorMesh = new Mesh();	//create mesh object
	
		//construct plane vertices
		Vector3[] planeVertices = new Vector3[4] {
			new Vector3(size, 0, (size/aspect)),
			new Vector3(size, 0, -(size/aspect)),
			new Vector3(-size, 0, (size/aspect)),
			new Vector3(-size, 0, -(size/aspect))
		};
		
		//generate uv mapping
		Vector2[] planeUV = new Vector2[4] {
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 1f),
			new Vector2(0f, 0f)
		};
		
		//construct plane triangles
		int[] planeTriangles = new int[6] {
			0, 1, 2,
			2, 1, 3
		};
		
		//assign final properties
		floorMesh.vertices = planeVertices;
		floorMesh.uv = planeUV;
		floorMesh.triangles = planeTriangles;
		
		return floorMesh;
	}
}
