/*
 * Saves resume data when the application pauses or quits, and on resume sends ShowMenu with 1 to
 * the target.
 */
using UnityEngine;

public class GameResumeController : MonoBehaviour {

	public GameObject target;

	bool isSaving = false;

	void OnApplicationPause(bool pause) {
		if(pause){
			SaveData();
		}else if(target != null){
			target.SendMessage("ShowMenu", 1);
		}
	}

	void OnApplicationQuit(){
		SaveData();
	}

	private void SaveData(){
		if(isSaving) return;
		isSaving = true;
		GamePlayManager.Instance.ResumeSaveDisk();
		isSaving = false;
	}
}
