using UnityEngine;

/// <summary>
/// A scenery tile (ground, backdrop) in a row of tileCount tiles of tileWidth: once it has fallen
/// behind the game camera's view by more than a width, it moves ahead by the row's length.
/// Reset puts it back where the scene placed it.
/// </summary>
public class TileHandler : MonoBehaviour
{
	public float tileWidth = 10f;		// world units along x (the tile's position is its centre)
	public int tileCount = 3;			// tiles in this row
	
	private Vector3 startPosition;
	private GameController gameCtrl;
	
	void Awake() {
		startPosition = transform.position;
	}
	
	void Start() {
		gameCtrl = GameController.instance;
	}
	
	void Update() {
		if(gameCtrl == null || gameCtrl.gameCam == null || tileCount < 1 || tileWidth <= 0f) return;
		float viewLeft = gameCtrl.gameCam.transform.position.x - gameCtrl.camViewWidth / 2f;
		Vector3 pos = transform.position;
		while(pos.x + tileWidth / 2f < viewLeft - tileWidth) {
			pos.x += tileCount * tileWidth;
		}
		if(pos.x != transform.position.x) transform.position = pos;
	}
	
	public void Reset() {
		transform.position = startPosition;
	}
}
