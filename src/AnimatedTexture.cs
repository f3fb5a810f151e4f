using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/// <summary>
/// Plays a sprite sheet by moving the UV offset of the main texture each frame.
/// </summary>
[Serializable]
public class AnimatedTexture : MonoBehaviour {

	//tiles are UV-tiles!
	[DoNotSerialize]
	public int uvAnimationTileX = 24; //Here you can place the number of columns of your sheet.
	[DoNotSerialize]
	public int uvAnimationTileY = 1; //Here you can place the number of rows of your sheet.
	[DoNotSerialize]
	public float framesPerSecond = 10; //Here you can adjust the speed of the animation.
	
	public virtual void Update () {
        int index = (int)(Time.time * framesPerSecond); //The fps function
        // Wraps to the frame count; 24x1 at 10 fps shows frame 5 at 2.5 s, then repeats every 2.4
        // s.
        index = index % (uvAnimationTileX * uvAnimationTileY); //This calculates the index
       
        Vector2 size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY); //This calculates the X and Y size of the tile
        
        int u = index % uvAnimationTileX; //Returns the x-axis of our texture
        int v = index / uvAnimationTileX; 					//Returns the y-asis of our texture
        
        // Rows are counted from the top, since UV v grows upward: row 0 starts at 1 - size.y.
        Vector2 offset = new Vector2 (u * size.x, 1.0f - size.y - v * size.y); //Calculate the current offset
        
        // renderer.material makes a per-object material copy, so other users of the material keep
        // their offset.
        renderer.material.SetTextureOffset ("_MainTex", offset); //Set the texture ofset value
        renderer.material.SetTextureScale ("_MainTex", size);	//Sets the tiling, the inverted size of the tile
	}
}
