/*
 * Moves this object to follow the mouse, scaled by xSens and ySens, and passes its position to
 * VRInputModule. Trigger enter and exit report the collider under the cursor, and a left click
 * submits on that collider's object.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour {

		public float xSens;
		public float ySens;
		private Collider currentCollider;

		void Update () {
			Vector3 vec;
			vec.x = Input.mousePosition.x * xSens;
			// Y is scaled and then lowered by one unit while z is kept; for example, mouse
			// (200,100) with both sensitivities at 0.01 gives (2,0).
			vec.y = Input.mousePosition.y * ySens - 1f ;
			vec.z = transform.position.z;
			transform.position = vec;
			VRInputModule.cursorPosition = transform.position;

			if (Input.GetMouseButtonDown (0)) {
				if (currentCollider) {
					VRInputModule.PointerSubmit(currentCollider.gameObject);
				}
			}
		}
		
		void OnTriggerEnter(Collider other)
		{
			VRInputModule.PointerEnter (other.gameObject);
			// The last collider entered becomes the click target until an exit clears it.
			currentCollider = other;
		}
		
		void OnTriggerExit(Collider other)
		{
			VRInputModule.PointerExit (other.gameObject);
			currentCollider = null;
		}
	}
}
