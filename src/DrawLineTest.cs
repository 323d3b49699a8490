/*
 * Places this object on a Bezier built from four point objects at parameter ttt, in the editor as
 * well as in play mode.
 */
using UnityEngine;
using Zalvinix.Common.Maths;

[ExecuteInEditMode]
public class DrawLineTest : MonoBehaviour {

    public float paramA = 10;
	[Range(0,1)]
	public float ttt;

	public GameObject _point1;
	public GameObject _point2;
	public GameObject _point3;
	public GameObject _point4;


	private Bezier mBezier;
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// Rebuilt on every Update so moving any point moves the result; all four points must be
		// assigned.
		mBezier = new Bezier(_point1.transform.localPosition,
			 _point2.transform.localPosition,
			 _point3.transform.localPosition,
			 _point4.transform.localPosition);
		this.transform.localPosition = mBezier.getPointAt(ttt);
	}
}
