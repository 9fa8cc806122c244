/*
 * Lets a lone player drag the HUD by its handle with the left mouse button, and resets it with the
 * right button. Start waits for players and disables dragging in multiplayer.
 */
using System.Collections;
using UnityEngine;

public class HudDragController:MonoBehaviour{
	[SerializeField]
	private RectTransform dragHandleRect;
	[SerializeField]
	private Transform hud;
	[SerializeField]
	private Camera hudCamera;
	[SerializeField]
	private GameManager gameManager;
	private bool wasMouseDown;
	private bool isDragging;
	private Vector3 lastWorldMouse;
	private void Update(){
		bool mouseHeld=Input.GetMouseButton(0);
		bool dragging=false;
		bool moved=false;
		if(mouseHeld){
			Vector3 localMouse=default;
			// Projects only on the press frame or mid-drag; a press that began off the handle is
			// ignored.
			if(!wasMouseDown||isDragging){
				localMouse=ScreenToHandleLocal(Input.mousePosition);
			}
			if(wasMouseDown){
				dragging=isDragging;
			}else{
				dragging=dragHandleRect.rect.Contains(localMouse);
			}
			if(dragging){
				Vector3 worldMouse=dragHandleRect.localToWorldMatrix.MultiplyPoint(localMouse);
				// The first drag frame only records the point, so no delta comes from a stale
				// position.
				if(isDragging){
					Vector3 delta=worldMouse-lastWorldMouse;
					moved=true;
					transform.position+=delta;
					GlobalVariables.Instance.HudPosition.ʲʼʸʹʴʺʸʴʳʳʾ=transform.localPosition;
				}
				lastWorldMouse=worldMouse;
			}
		}else if(Input.GetMouseButtonDown(1)){
			GlobalVariables.Instance.HudPosition.Reset();
			transform.localPosition=gameManager.GetRootOffset();
			moved=true;
		}
		isDragging=dragging;
		wasMouseDown=mouseHeld;
		if(moved){
			hud.localPosition=transform.localPosition;
		}
	}
	private IEnumerator Start(){
		while(!gameManager.playersReady){
			yield return null;
		}
		if(gameManager.playerCount>1){
			enabled=false;
		}else{
			transform.localPosition=hud.localPosition;
		}
	}
	private Vector3 ScreenToHandleLocal(Vector3 screenPoint){
		Ray ray=hudCamera.ScreenPointToRay(screenPoint);
		Matrix4x4 wtlMat=dragHandleRect.worldToLocalMatrix;
		Vector3 o=wtlMat.MultiplyPoint(ray.origin);
		Vector3 d=wtlMat.MultiplyVector(ray.direction);
		// Meets the ray with the handle's local z=0 plane: o.z=4, d.z=-2 gives o+2d, whose z is 0.
		return o-((o.z/d.z)*d);
	}
}
