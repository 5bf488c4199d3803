/*
 * Shows facial expressions by swapping the main texture of one material on the body renderer. In
 * the normal state a coroutine blinks by showing face1 for 0.08 seconds every 2.4 seconds.
 * SetFaceState stops the blink for other expressions and restarts it when returning to normal.
 */
using UnityEngine;
using System.Collections;

namespace Saga
{
public class CharacterFace : MonoBehaviour{
	#region define
	private static string MAIN_TEX	 = "_MainTex";
	#endregion
	#region define getter&setter.
	public GameObject Body{
		set{body = value;}
	}
	public Texture Face{
		set{face = value;}
	}
	public Texture Face1{
		set{face1 = value;}
	}
	public Texture Face2{
		set{face2 = value;}
	}
	public Texture Face3{
		set{face3 = value;}
	}
	public Texture Face4{
		set{face4 = value;}
	}
	public int FaceMatNo{
		set{faceMatNo = value;}
	}
	#endregion

	#region serialize values
	[SerializeField] protected GameObject body;
	[SerializeField] protected Texture face;
	[SerializeField] protected Texture face1;
	[SerializeField] protected Texture face2;
	[SerializeField] protected Texture face3;
	[SerializeField] protected Texture face4;
	[SerializeField] protected int faceMatNo = 1;
	#endregion

	protected Renderer charRenderer;
	protected Material[] matList;

	Coroutine normalCoroutine;
	CharacterConst.Face faceStat;

	void Awake(){
		// The first texture change waits 2.4 seconds, so the renderer and materials assigned below
		// are ready before the coroutine uses them.
		normalCoroutine = StartCoroutine(AnimateFace());
		charRenderer = body.GetComponent<Renderer>();
		matList = charRenderer.materials;
		SetFaceState(CharacterConst.Face.NORMAL);
	}

	void Start () {
	
	}

	void Update () {
	}

	#region Normal.
	IEnumerator AnimateFace(){
		while(true){
			yield return new WaitForSeconds(2.4f);
			SetTexture(face1);
			yield return new WaitForSeconds(0.08f);
			SetTexture(face);
		}
	}
	#endregion
	private void SetTexture(Texture _tex){
		if(_tex == null || matList == null){return;}

		// faceMatNo indexes the renderer's materials, 1 by default, and the array is assigned back
		// so the renderer uses the change.
		matList[faceMatNo].SetTexture(MAIN_TEX, _tex);
		charRenderer.materials = matList;
	}
	public void SetFaceState(CharacterConst.Face _face) {
		// Repeating the current state is ignored, so the blink coroutine is not restarted.
		if(_face == faceStat) {return;}

		if(normalCoroutine != null) {
			StopCoroutine(normalCoroutine);
			normalCoroutine = null;
		}

		switch(_face) {
		case CharacterConst.Face.NONE:		SetTexture(face);								break;//NEUTRAL
		case CharacterConst.Face.ANGLY:		SetTexture(face2);							break;//ANGRY
		case CharacterConst.Face.SAD:		SetTexture(face3);							break;//SAD
		case CharacterConst.Face.GLAD:		SetTexture(face4);							break;//GLAD
		default:
			SetTexture(face);
			normalCoroutine = StartCoroutine(AnimateFace());
			break;//NORMAL
		}

		faceStat = _face;
	}
}
}
