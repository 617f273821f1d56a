/*
 * Gives map effects a common base: MapEfcBase has no-op virtual lifecycle, Create and Destroy
 * methods for each effect to override, and MapEfcParam is the base type of the per-effect Param
 * classes passed to Create.
 */
using UnityEngine;

//=====================================================
/*! @brief	パラメータ	*/
//=====================================================
public	class MapEfcParam
{
	public Vector2	m_mapResize	= new Vector2(0, 0);
}
//=====================================================
/*! @brief	マップエフェクトの基底	*/
//=====================================================
public	class	MapEfcBase	:	MonoBehaviour
{
	//! Use this for initialization
	public virtual void		Start(){}
	public virtual void		Update(){}
	
	public virtual void			Create(float _mapWidth, float _mapHeight, Camera _mapCam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _mapTex=null, MapEfcParam _param=null){}
	public virtual void			Destroy(){}
	/// <summary>
	/// Effects that draw the map as a raster mesh override this to return true.
	/// </summary>
	public virtual bool			IsRaster(){return false;}// ラスター（天気用）

}
