/*
 * Draws a waving tail as a column of points hanging below the object, fed to a CustomLineRenderer
 * in local space. Init builds per-point amplitudes from the multiplier array and picks a random
 * start phase. Update then advances the phase each frame so a sine wave travels along the points.
 * A plain LineRenderer serves only as an editor preview drawn by OnDrawGizmos, and it is removed
 * at play time.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Hero/Tail")]
[RequireComponent(typeof(CustomLineRenderer))]
public class Tail : MonoBehaviour {

[DoNotSerialize]
public float offset = 0.2f;

[DoNotSerialize]
public Vector2 width = new Vector2( 1, 0 );
[DoNotSerialize]
public float[] widths = { 1.0f, 0.0f };

[DoNotSerialize]
public int numPoints = 10;
[DoNotSerialize]
public float pointsDistance = 0.15f;

[DoNotSerialize]
public float waveAmplitude = 0.3f; 
[DoNotSerialize]
public float[] waveAmplitudeMultipliers = { 1.0f };
[DoNotSerialize]
public float wavePhaseShift = 0.6f;
[DoNotSerialize]
public float waveSpeed = 10; 
[DoNotSerialize]
public Vector2 waveStartPhaseShift = new Vector2( 0, 360 );

private CustomLineRenderer lineRenderer;
private float wavePhase;
private float[] amplitudes;

public void Start () {
	if( Application.isPlaying && GetComponent( typeof( LineRenderer ) ) != null )
		Destroy( GetComponent( typeof( LineRenderer ) ) );

	Init();
}

public void Init() {
	amplitudes = new float[ numPoints ];
	// delta is the share of the tail between two neighbouring multipliers, for example 0.5 for
	// three multipliers.
	float delta = waveAmplitudeMultipliers.Length != 0 ? ( 1.0f / ( waveAmplitudeMultipliers.Length - 1 ) ) : 1.0f;
	for( int i = 0; i < numPoints; i++ ) {
		if( waveAmplitudeMultipliers.Length == 1 ) {
			amplitudes[ i ] = waveAmplitude * waveAmplitudeMultipliers[ 0 ];
		}
		else if( waveAmplitudeMultipliers.Length == 0 ) {
			amplitudes[ i ] = waveAmplitude;
		}
		else {
			float frac = i / ( numPoints - 1.0f );
			float x = frac * ( waveAmplitudeMultipliers.Length - 1.0f );

			// Blends the multipliers on either side of x: with three multipliers and 5 points,
			// point 1 has frac 0.25 and x 0.5, and takes the halfway value of the first two.
			amplitudes[ i ] = waveAmplitude * Mathf.Lerp( waveAmplitudeMultipliers[ Mathf.FloorToInt( x ) ], waveAmplitudeMultipliers[ Mathf.CeilToInt( x ) ], ( frac - delta * Mathf.Floor( x ) ) / delta );
		}
	}

	lineRenderer = (CustomLineRenderer)GetComponent( typeof( CustomLineRenderer ) );
	lineRenderer.SetVertexCount( numPoints );

	lineRenderer.useWorldSpace = false;

	lineRenderer.SetWidth( widths );
	
	wavePhase = Random.Range( Mathf.Deg2Rad * waveStartPhaseShift.x, Mathf.Deg2Rad * waveStartPhaseShift.y );
	
	// Runs one Update so the positions are filled before the mesh is first built.
	Update();
	
	lineRenderer.UpdateMesh();
}

public void Update () {
	wavePhase += waveSpeed * Time.deltaTime;

	Vector3 pos = -Vector3.up * offset;
	lineRenderer.SetPosition( 0, pos + Vector3.right * Mathf.Sin( wavePhase ) * amplitudes[ 0 ] );

	for( int i = 1; i < numPoints; i++ ) {
		pos -= Vector3.up * pointsDistance;
		// Each point lags the one before it by wavePhaseShift radians, so the wave moves down the
		// tail.
		lineRenderer.SetPosition( i, pos + Vector3.right * Mathf.Sin( wavePhase - wavePhaseShift * i ) * amplitudes[ i ] );
	}
}

public void OnDrawGizmos() {
	LineRenderer lR = (LineRenderer)GetComponent( typeof( LineRenderer ) );
	if( lR == null )
		return;

	lR.SetWidth( widths[ 0 ], widths[ widths.Length - 1 ] );

	lR.SetPosition( 0, -Vector3.up * offset );
	lR.SetPosition( 1, -Vector3.up * ( pointsDistance * numPoints + offset ) );
}
}
