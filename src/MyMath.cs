/*
 * Sine and cosine from lookup tables in one-degree steps, built on first use into shared static
 * arrays. An angle is scaled to a table index by goniomInvPrecision, wrapped by goniomPeriod and
 * truncated. A positive angle therefore returns the value at the whole degree below it.
 */
using System;
using UnityEngine;


[Serializable]
public class MyMath : MonoBehaviour
{
	[NonSerialized]
	public static float goniomPrecision = 1f;

	/// <summary>
	/// These values are computed once from goniomPrecision when the type initializes; later changes
	/// to goniomPrecision do not update them.
	/// </summary>
	[NonSerialized]
	public static float goniomInvPrecision = 1f / goniomPrecision;

	[NonSerialized]
	public static int goniomPeriod = (int)(360f * goniomInvPrecision);

	[NonSerialized]
	public static bool goniomLUTsetup;

	[NonSerialized]
	public static float[] sinLUT;

	[NonSerialized]
	public static float[] cosLUT;

	public static void SetupGoniomLUT()
	{
		sinLUT = new float[goniomPeriod];
		cosLUT = new float[goniomPeriod];

		for (int i = 0; i < goniomPeriod; i++)
		{
			sinLUT[i] = Mathf.Sin(i * Mathf.Deg2Rad * goniomPrecision);
			cosLUT[i] = Mathf.Cos(i * Mathf.Deg2Rad * goniomPrecision);
		}

		goniomLUTsetup = true;
	}

	public static float SinDeg(float deg)
	{
		if (sinLUT == null)
		{
			SetupGoniomLUT();
		}

		// For example, 725.7 wraps to 5.7, truncates to index 5 and returns sin 5°.
		int index = (int)(deg * goniomInvPrecision % goniomPeriod);
		return sinLUT[index];
	}

	public static float CosDeg(float deg)
	{
		if (cosLUT == null)
		{
			SetupGoniomLUT();
		}

		int index = (int)(deg * goniomInvPrecision % goniomPeriod);
		return cosLUT[index];
	}

	public static float Sin(float rad)
	{
		if (sinLUT == null)
		{
			SetupGoniomLUT();
		}

		// A negative angle leaves a negative remainder, which is shifted up one period; -30° gives
		// index -30, then 330, whose sine equals sin(-30°).
		int index = (int)(rad * Mathf.Rad2Deg * goniomInvPrecision % goniomPeriod);

		if (index < 0)
		{
			index += sinLUT.Length;
		}

		return sinLUT[index];
	}

	public static float Cos(float rad)
	{
		if (cosLUT == null)
		{
			SetupGoniomLUT();
		}

		int index = (int)(rad * Mathf.Rad2Deg * goniomInvPrecision % goniomPeriod);

		if (index < 0)
		{
			index += cosLUT.Length;
		}

		return cosLUT[index];
	}

	public virtual void Main()
	{
	}
}
