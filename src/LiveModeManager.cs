/*
 * Enables the LiveGameManager at the launcher's selected mode index.
 */
using UnityEngine;

public class LiveModeManager : MonoBehaviour {

	public LiveGameManager[] _LiveGameManagerArray;


	private void Awake()
	{
		_LiveGameManagerArray[LiveLauncherUI.selectModeValue].enabled = true;
	}
}
