using UnityEngine;
using DG.Tweening;

// Basic boot and use of DOTween's Tweeners.
public class Basics : MonoBehaviour
{
	public Transform cubeA;
	public Transform cubeB;

	void Start()
	{
		// Remember to always initialize DOTween, first of all
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		// Tween for 1 second towards a relative position and keep it yoyo'ing forever
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);


		// The same tween through the generic DOTween interface
		DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1)
			 .SetRelative().SetLoops(-1, LoopType.Yoyo);		    
	}

}
