/*
 * Moves a background layer of its map so it follows the camera at a fraction of the camera's
 * movement, with the fraction set per axis by the offsets.
 */
using UnityEngine;

public class ParallaxScroll : MonoBehaviour
{
	public float			_OffsetX;
	public float			_OffsetY;

	Vector3					_Pos = Vector3.zero;
	
	private MapData			MapData;



	void Start()
	{

	}

	public void LateUpdate()
	{
		// Only the active map's layers are moved; a layer with no map set is always skipped.
		if (MapData == null || MapData != GameManager._Instance.GetActiveMapData())
    		return;
		
		// Camera position relative to the map origin and the camera's _InitPos, divided by the
		// offset; e.g. 10 units of travel with _OffsetX 4 moves the layer 2.5 units.
		_Pos.x = (GameManager._Instance._CameraScript.transform.position.x - MapData.transform.position.x - GameManager._Instance._CameraScript._InitPos.x) / _OffsetX;
		_Pos.y = (GameManager._Instance._CameraScript.transform.position.y - MapData.transform.position.y - GameManager._Instance._CameraScript._InitPos.y) / _OffsetY;
		
		transform.position = _Pos + MapData.transform.position;
	}



	public virtual void	SetMapData(MapData mapData)
	{
		MapData = mapData;
	}
}
