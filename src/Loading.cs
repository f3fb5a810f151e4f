/*
 * Shows a black screen with a centred loading picture and a spinner icon, then loads either a
 * level or the saved checkpoint, as WhatToLoad.levelId decides. Awake picks and loads the picture,
 * unlocking new ones as progress allows, and starts NextScene. OnGUI draws every frame, and
 * OnDestroy releases the picture.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Loading : MonoBehaviour
{
	[DoNotSerialize]
	private Texture2D onePixBlackTexture;
	[DoNotSerialize]
	public Texture loadingIco;
	
	private Texture img;
	
	public void Awake ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		onePixBlackTexture = new Texture2D(1, 1);
		
		onePixBlackTexture.SetPixel(0, 0, Color.black);
		onePixBlackTexture.Apply();
		
		int texId = 0;
		int maxScreenId = PersistenceManager.GetMaxLoadingScreenIdFromOne();
		
		if (WhatToLoad.levelId < 0) {
			// A negative levelId means a checkpoint load, so any unlocked picture from 1 to
			// maxScreenId can appear, since the int Range upper bound is exclusive.
			texId = Random.Range(1, maxScreenId+1);
		} else {
			
			if (maxScreenId < 27 && PersistenceManager.GetNumLevelsFinished() == Application.levelCount - 3) {
				PersistenceManager.UnlockNextLoadingScreen(29);
			}
			
			if (WhatToLoad.levelId - 3 + 1 <= maxScreenId) {
				texId = Random.Range(1, maxScreenId+1);
			} else {
				PersistenceManager.UnlockNextLoadingScreen(WhatToLoad.levelId);
				// For example, levelId 5 gives picture 3. A level whose picture is not yet
				// unlocked unlocks it and shows it, capped at 27.
				texId = Mathf.Min(WhatToLoad.levelId - 3 + 1, 27);
			}
		}
		
		// Numbers under 10 get a leading zero, so 7 loads Loading_07 and 12 loads Loading_12.
		img = Resources.Load("Loading_Screens/Loading_" + ((texId >= 10) ? texId.ToString() : "0"+texId), typeof(Texture)) as Texture;

		StartCoroutine(NextScene());
	}

	public void OnGUI ()
	{
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), onePixBlackTexture, ScaleMode.StretchToFill, false);
		
		if (img != null) {
			const int imgOriginWidth = 1024;
			const int imgOriginHeight = 512;
			// The scale only shrinks the picture and never enlarges it. An 800x600 screen gives
			// min(0.78, 1.17) = 0.78, so the picture is drawn 800x400 and centred.
			float scaleKoef = Mathf.Min(1.0f, Mathf.Min(1.0f * Screen.width / imgOriginWidth, Screen.height * 1.0f / imgOriginHeight));
			float imgWidth = imgOriginWidth * scaleKoef;
			float imgHeight = imgOriginHeight * scaleKoef;
			GUI.DrawTexture(new Rect((Screen.width - imgWidth) * 0.5f, (Screen.height - imgHeight) * 0.5f, imgWidth, imgHeight),
				img, ScaleMode.StretchToFill, true);
		}
		
		// The 96-pixel icon sits 10 pixels in from the bottom-right corner.
		GUI.DrawTexture(new Rect(Screen.width - 106, Screen.height - 106, 96, 96), loadingIco, ScaleMode.ScaleAndCrop, true);
	}

	public IEnumerator NextScene ()
	{
		// The screen stays up for 0.2 s of frames before the load starts.
		yield return new WaitForSeconds(0.2f);
		
		if (WhatToLoad.levelId < 0) {
			LoadCheckpoint();
		} else {
			Application.LoadLevel(WhatToLoad.levelId);
		}
	}
	
	public void OnDestroy ()
	{
		if(img != null) {
			Resources.UnloadAsset(img);
		}
	}

	public static void LoadCheckpoint ()
	{
		LevelSerializer.AddPrefabPath("Prefabs");

		LevelSerializer.LoadSavedLevelFromFile("lastCheckpoint.sav");
	}
}
