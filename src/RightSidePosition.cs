using UnityEngine;

public class RightSidePosition : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 temp = transform.position;
        // Half the visible width plus 0.1. For example, size 5 and aspect 1.5 give x = 7.6.
        temp.x = Camera.main.orthographicSize * Camera.main.aspect + 0.1f;
        transform.position = temp;
	}
}
