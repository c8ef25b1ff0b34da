/*
 * Hides the object on tunnel entry and shows it on leaving by toggling every child skinned mesh
 * renderer, mesh renderer and box collider.
 */
using UnityEngine;
using Valbezo;

class YetiCharacter : MonoBehaviour {
	
	void OnTunnelEnter() {
		UpdateCharacterState(false);
	}
	
	
	void OnTunnelLeave() {
		UpdateCharacterState(true);
	}
	

	
	// Enable/Disable character despending on tunnel state
	void UpdateCharacterState(bool bActive) {
		// Only active children are found, since GetComponentsInChildren skips inactive ones by
		// default.
		var skinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(var smr in skinnedMeshRenderer) {
			smr.enabled = bActive;
		}
		
		var meshRenderer = GetComponentsInChildren<MeshRenderer>();
		foreach(var mr in meshRenderer) {
			mr.enabled = bActive;
		}

		var boxColliders = GetComponentsInChildren<BoxCollider>();
		foreach(var bc in boxColliders) {
			bc.enabled = bActive;
		}		
	}
}
