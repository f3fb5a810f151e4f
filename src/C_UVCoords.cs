using UnityEngine;

[System.Serializable]
public class C_UVCoords {
/// <summary>
/// If true UVs will be pixel dependant.
/// </summary>
	[DoNotSerialize]
	public bool inPixels;
	
/// <summary>
/// Texture UV coordinates. In case "inPixels" is true, provide coordinates in pixels
/// </summary>
	[DoNotSerialize]
	public Vector2 LU;
	[DoNotSerialize]
	public Vector2 RU;
	[DoNotSerialize]
	public Vector2 LD;
	[DoNotSerialize]
	public Vector2 RD;
	
/// <summary>
/// By default, texture uses whole image to texture primitive.
/// </summary>
	public C_UVCoords()
	{
		// Corners are given as normalized UVs from 0 to 1 across the whole texture.
		LU = new Vector2(0, 0);
		RU = new Vector2(0, 1);
		LD = new Vector2(1, 0);
		RD = new Vector2(1, 1);
	}


	/// <summary>
	/// With inPixels set, a pixel coordinate is divided by the texture size, e.g. 64 across a
	/// 256-wide texture gives 0.25; with no texture the raw value is returned.
	/// </summary>
	public virtual Vector2 GetLU(Texture tex)
	{
		if (inPixels && tex != null)
			return new Vector2(LU.x/tex.width, LU.y/tex.height);
		else
			return LU;
	}
	
	public virtual Vector2 GetRU(Texture tex)
	{
		if (inPixels && tex != null)
			return new Vector2(RU.x/tex.width, RU.y/tex.height);
		else
			return RU;
	}
	
	public virtual Vector2 GetLD(Texture tex)
	{
		if (inPixels && tex != null)
			return new Vector2(LD.x/tex.width, LD.y/tex.height);
		else
			return LD;
	}
	
	public virtual Vector2 GetRD(Texture tex)
	{
		if (inPixels && tex != null)
			return new Vector2(RD.x/tex.width, RD.y/tex.height);
		else
			return RD;
	}

	/// <summary>
	/// These overloads always return the stored value, with no pixel conversion.
	/// </summary>
	public virtual Vector2 GetLU()
	{
		return LU;
	}
	
	public virtual Vector2 GetRU()
	{
		return RU;
	}
	
	public virtual Vector2 GetLD()
	{
		return LD;
	}
	
	public virtual Vector2 GetRD()
	{
		return RD;
	}
}
