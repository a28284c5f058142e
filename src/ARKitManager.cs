/*
 * Moves the local player's view into and out of an AR setup, sharing state through static fields
 * and object names. ARkitON places the "ARkit" prefab at the avatar's head, parents it to "Player"
 * and sets ARmode. It also starts a per-frame stream that copies the AR camera pose into
 * sWInputModel until ARmode is cleared. ARkitON_ instead parents the world "ROOT" under a new
 * "obj" and spawns a separate "xR" and an "ARUI" window. Each OFF method finds objects by the
 * names its ON method assigns, so the calls must be paired.
 */
using System;

using UnityEngine;

using UnityEngine.SceneManagement;



using TorraRex.SWinput;

using TorraRex;


using TorraRex.UI;



using UniRx;

using UniRx.Triggers;



namespace TorraRex

{

public class ARkitManager : MonoBehaviour

{

	private static bool ARmode = false;

	private static GameObject xRobj;



	/// <summary>
	/// Replaced with a new instance every frame while AR mode runs, holding only the AR camera's
	/// world position and rotation.
	/// </summary>
	public static SWInputModel sWInputModel = new SWInputModel();



	private void Start()

	{

	}



	public static GameObject GetxR()

	{

		return xRobj;

	}



	public static bool GetARmode()

	{

		if (ARmode == true) return true;

		else return false;

	}



	public static void ARkitON()

	{

		// Requires an object named "Player" with the local uid's avatar and this head bone path
		// under it; if either is missing, the following lines throw.
		GameObject obj = GameObject.Find("Player");



		string uid = UserManager.GetMyUID().ToString();

		//頭をバインド

		UnityEngine.Transform t = obj.transform.Find(uid + "/Model/Armature/Hips/Spine/Chest/Neck/Head");



		// Instantiated under the head so the -0.15 local z offset is measured from the head.
		// Reassigning the parent keeps that world pose, after which xR follows Player rather than
		// the head bone.
		GameObject xr = Instantiate(Resources.Load("ARkit") as GameObject, t.transform);

		xr.name = "xR";

		Transform cam = xr.transform.Find("AR Session Origin/AR Camera");

		xr.transform.localPosition=new Vector3(0f,0f,-0.15f);

		xr.transform.parent = obj.transform;

		xRobj = xr;

		ARmode = true;



		IObservable<long> arModeOff = Observable.EveryUpdate()

										 .Where(_ => !GetARmode());



		// The stream ends on the first frame GetARmode is false, or when ARkitOFF destroys the
		// "ARUpdate" object it is bound to.
		new GameObject("ARUpdate").UpdateAsObservable()

			  .TakeUntil(arModeOff)

			  .Subscribe((_) => {

				  sWInputModel = new SWInputModel() { OVRHeadPos = cam.transform.position, OVRHeadRot = cam.transform.rotation };

			  });

	}

	public static void ARkitON_()

	{

		// Playerを取得

		GameObject player = GameObject.Find("Player");

		Debug.Log(player);

		//ワールドのルートを取得

		GameObject currentWorld = GameObject.Find("ROOT");



		//userの取得

		string uid = UserManager.GetMyUID().ToString();



		//頭をバインド

		Transform bindObj = player.transform.Find(uid + "/Model/Armature/Hips/Spine/Chest/Neck/Head");



		//player cameraのトランスフォームを取得

		Transform playercam = player.transform.Find("Player Camera");



		Debug.Log(bindObj);

		//空のオブジェクトを生成

		GameObject obj = new GameObject();



		//Sceneを変更

		Debug.Log(WorldManager.GetCurrentWorldName());

		UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(obj, UnityEngine.SceneManagement.SceneManager.GetSceneByName(WorldManager.GetCurrentSceneName()));



		obj.name = "obj";



		//プレイヤーの親に設定すると、プレイヤーと同じ動きをするようになる

		obj.transform.parent = player.transform;



		// For example, a camera at local (0, 1.6, 0) gives obj a local position of (0, 1.6, 3).
		obj.transform.localPosition = new Vector3(playercam.localPosition.x, playercam.localPosition.y, playercam.localPosition.z + 3);



		//高さをプレイヤーに合わせ、プレイヤーの親から外しプレイヤーの側面に出現するように設定

		obj.transform.localRotation = Quaternion.Euler(0, playercam.localRotation.eulerAngles.y, 0);



		//空のオブジェクトをワールドの親にして、objをない物として扱えるようにする

		obj.transform.parent = null;



		//ワールドをobjの子供にして、常にプレイヤーが中央奥にいるようにする

		//ワールドをobjにあわせ回転させるようにして、進んだ方にワールドが固定されるようにする

		currentWorld.transform.parent = obj.transform;



		//ワールドをプレイヤーがついてくるようにする

		obj.transform.position = new Vector3(0, 0, 0);

		obj.transform.rotation = Quaternion.Euler(0, obj.transform.rotation.eulerAngles.y, 0);



		GameObject reality = Instantiate(Resources.Load("ARkit") as GameObject);

		reality.name = "xR";

		UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(reality, UnityEngine.SceneManagement.SceneManager.GetSceneByName(WorldManager.GetCurrentSceneName()));



		//realityとプレイヤーの回転を合わせ、ズレないようにする

		reality.transform.rotation = Quaternion.Euler(0, obj.transform.rotation.eulerAngles.y, 0);

		reality.transform.parent = player.transform;



		//実在するプレイヤー

		GameObject owner = player.transform.Find(uid).gameObject;



		//メインウィンドウ取得

		Canvas cvs = GameObject.Find("Canvas").GetComponent<Canvas>();



		WindowManager.Create("ARUI", false);

	}

	public static void ARkitOFF()

	{

		ARmode = false;

		xRobj = null;



		GameObject xrobj = GameObject.Find("xR");

		GameObject arupdate = GameObject.Find("ARUpdate");



		UnityEngine.GameObject.Destroy(xrobj);



		UnityEngine.GameObject.Destroy(arupdate);

	}

	public static void ARkitOFF_()

	{

		GameObject player = GameObject.Find("Player");



		GameObject currentWorld = GameObject.Find("ROOT");



		// Player goes under ROOT before ROOT is detached and reset to the origin, so the player
		// moves with the world and keeps its position relative to it.
		player.transform.parent=currentWorld.transform;



		string uid = UserManager.GetMyUID().ToString();



		GameObject owner = player.transform.Find(uid).gameObject;

		currentWorld.transform.parent = null;



		currentWorld.transform.position = new Vector3(0,0,0);

		currentWorld.transform.rotation = Quaternion.Euler(0,0,0);



		GameObject reality = GameObject.Find("xR");

		GameObject obj = GameObject.Find("obj");

		GameObject arUI = GameObject.Find("ARUI");



		Destroy( reality);

		Destroy( obj);

		Destroy( arUI);

	}

}

}
