using UnityEngine;

public class BusyCursorHandler : MonoBehaviour
{

	private Rect drawRect;
	private float rotValue;
	private Vector3 circlePos = new Vector3(0.5f, 0.5f, 30f);   // Overwritten in Update Loop

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // Accumulated but never read.
	    rotValue += Time.deltaTime*1000f;
	    // Circles the point (0.5, 0.5) with radius 1/15, one turn about every 0.63 s.
	    circlePos.x = Mathf.Sin(Time.time * 10f) / 15 + 0.5f;
	    circlePos.y = Mathf.Cos(Time.time * 10f) / 15 + 0.5f;
    	gameObject.transform.position = circlePos;
	}
	
	
}
