/*
 * Keeps the game state in a static field that other scripts read and set. Shows the won or
 * game-over panel when the state calls for it, and quits on Escape.
 */
using UnityEngine;

public class GameCtrl : MonoBehaviour {

	public enum GameStates
	{
		START,
		PLAYING,
		GAMEOVER,
		GAMEWON
	}

	/// <summary>
	/// Static, so it outlives scene loads; each load method below sets it back to PLAYING before
	/// loading.
	/// </summary>
	public static GameStates GameState = GameStates.PLAYING;

	public GameObject UI_Gameover;
	public GameObject UI_Gamewon;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		switch( GameState )
		{
			case GameStates.START: break;
			case GameStates.PLAYING: break;
			case GameStates.GAMEWON:  if(!UI_Gamewon.activeSelf) { UI_Gamewon.SetActive(true); } break;
			case GameStates.GAMEOVER: if(!UI_Gameover.activeSelf) { UI_Gameover.SetActive(true); }  break;
		}

		if( Input.GetKeyUp(KeyCode.Escape) )
		{
			Quit();
		}
	}

	/// <summary>
	/// Returns to play without reloading the scene, and hides both panels.
	/// </summary>
	public void Reset()
	{
		GameState = GameStates.PLAYING;
		UI_Gamewon.SetActive(false);
		UI_Gameover.SetActive(false);
	}

	public void Restart()
	{
		GameState = GameStates.PLAYING;
		Application.LoadLevel(Application.loadedLevel);
	}

	public void LoadLevelID(int id)
	{
		GameState = GameStates.PLAYING;
		Application.LoadLevel(id);
	}

	public void LoadNextLevel()
	{
		GameState = GameStates.PLAYING;
		// Loads the scene whose build index follows the current one.
		Application.LoadLevel(Application.loadedLevel + 1);
	}

	public void Quit()
	{
		Application.Quit();
	}




}
