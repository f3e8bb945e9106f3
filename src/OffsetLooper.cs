/*
 * Scrolls this object's material texture sideways at Speed units per second while Going is set,
 * resetting the offset to zero once its x passes one.
 */
using UnityEngine;

public class OffsetLooper : MonoBehaviour {

	public float Speed;
	private MeshRenderer _mesh;
	public bool Going;
	private Material _mat;

	private void Awake()
	{
		_mesh = GetComponent<MeshRenderer> ();
		_mat = _mesh.material;
	}

	// Update is called once per frame
	void Update () 
	{
		if (Going) 
		{
			_mat.mainTextureOffset += new Vector2 (Speed * Time.deltaTime, 0);
			if (_mat.mainTextureOffset.x > 1)
			{
				_mat.mainTextureOffset = Vector2.zero;
			}
		}
	}
}
