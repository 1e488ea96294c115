/*
 * Handles a pooled platform built from child sectors tagged "red" or "platform" that can burst
 * apart. _Start, run by the first Setup, sorts the direct children by tag and records each one's
 * local position and rotation. Setup restores every sector to that pose as a parented, kinematic
 * piece, then places and turns the platform. Explode detaches each sector, throws it outward with
 * random spin and hides it two seconds later; _Recycle pulls the sectors back under the platform
 * before pooling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformController_Old1 : MonoBehaviour {

	protected bool started;
	protected bool recycled;
	protected bool exploded;

	private const float throwMagnitude = 10f;
	private const float torqueMagnitude = 6f;
	protected GameObject[] graySectors;
	private GameObject[] redSectors;
	protected PosRot[] grayPosRot;
	protected PosRot[] redPosRot;

	/// <summary>
	/// Thrown sectors are unparented, so they are made kinematic and re-parented before the object
	/// goes back to the pool. Only the first call after Setup pools the object.
	/// </summary>
	public void _Recycle() {
		if(!recycled) {
			int graySectorsLength = graySectors.Length;
			for(int i = 0; i < graySectorsLength; i++) {
				graySectors[i].GetComponent<Rigidbody>().useGravity = false;
				graySectors[i].GetComponent<Rigidbody>().isKinematic = true;
				graySectors[i].transform.SetParent(this.transform);
			}
			int redSectorsLength = redSectors.Length;
			for(int i = 0; i < redSectorsLength; i++) {
				redSectors[i].GetComponent<Rigidbody>().useGravity = false;
				redSectors[i].GetComponent<Rigidbody>().isKinematic = true;
				redSectors[i].transform.SetParent(this.transform);
			}
			ObjectPoolExtensions.Recycle(this.gameObject);
		}
		recycled = true;
	}

	public float GetYPos() {
		return transform.position.y;
	}

	public float GetY() {
		return transform.position.y;
	}

	public virtual void _Start() {
		int graySectorCount = 0;
		int redSectorCount = 0;
		// Two passes over the direct children: the first counts per tag to size the arrays, the
		// second fills them in child order. Children with any other tag are ignored.
		int platformPartsLength = transform.childCount;
		for(int i = 0; i < platformPartsLength; i++) {
			string platformPartsTag = transform.GetChild(i).tag;
			if(platformPartsTag == "red") {
				redSectorCount++;				
			} else if(platformPartsTag == "platform") {
				graySectorCount++;
			}
		}
		graySectors = new GameObject[graySectorCount];
		redSectors = new GameObject[redSectorCount];
		int graySectorsIndex = 0;
		int redSectorsIndex = 0;
		for(int i = 0; i < platformPartsLength; i++) {
			GameObject platformParts = transform.GetChild(i).gameObject;
			string platformPartsTag = platformParts.tag;
			if(platformPartsTag == "red") {
				redSectors[redSectorsIndex] = platformParts;
				redSectorsIndex++;
			} else if(platformPartsTag == "platform") {
				graySectors[graySectorsIndex] = platformParts;
				graySectorsIndex++;
			}
		}
		// Snapshot of each sector's starting local pose, which Setup returns to after an
		// explosion.
		grayPosRot = new PosRot[graySectorCount];
		redPosRot = new PosRot[redSectorCount];
		for(int i = 0; i < graySectorCount; i++) {
			grayPosRot[i] = new PosRot(graySectors[i].transform.localPosition, graySectors[i].transform.localRotation);
		}
		for(int i = 0; i < redSectorCount; i++) {
			redPosRot[i] = new PosRot(redSectors[i].transform.localPosition, redSectors[i].transform.localRotation);
		}

		started = true;
	}

	public virtual void _Update() {
	}

	/// <summary>
	/// yPos sets the world height with x and z at 0, and angle sets the rotation about y, keeping x
	/// and z rotation. All sectors come back active with colliders on and physics off.
	/// </summary>
	public virtual void Setup(float yPos, float angle) {
		if(!started) {
			_Start();
		}

		int graySectorsLength = graySectors.Length;
		int redSectorsLength = redSectors.Length;
		for(int i = 0; i < graySectorsLength; i++) {
			graySectors[i].SetActive(true);
			graySectors[i].transform.SetParent(transform);
			graySectors[i].transform.localPosition = grayPosRot[i].pos;
			graySectors[i].transform.localRotation = grayPosRot[i].rot;
			graySectors[i].GetComponent<MeshCollider>().enabled = true;
			graySectors[i].GetComponent<Rigidbody>().useGravity = false;
			graySectors[i].GetComponent<Rigidbody>().isKinematic = true;
		}
		for(int i = 0; i < redSectorsLength; i++) {
			redSectors[i].SetActive(true);
			redSectors[i].transform.SetParent(transform);
			redSectors[i].transform.localPosition = redPosRot[i].pos;
			redSectors[i].transform.localRotation = redPosRot[i].rot;
			redSectors[i].GetComponent<MeshCollider>().enabled = true;
			redSectors[i].GetComponent<Rigidbody>().useGravity = false;
			redSectors[i].GetComponent<Rigidbody>().isKinematic = true;
		}
		
		// set platform rotation
		Vector3 rotation = transform.localEulerAngles;
		rotation.y = angle;
		transform.localEulerAngles = rotation;

		//Apply height ...
		Vector3 startPoint = Vector3.zero;
		startPoint.y = yPos;
		gameObject.transform.position = startPoint;

		recycled = false;
		exploded = false;
	}

	public virtual bool Explode() {
		if(exploded) {
			return false;
		}
		// Reached only once per Setup; later calls return false without throwing anything.
		int graySectorCount = graySectors.Length;
		int redSectorCount = redSectors.Length;
		for(int i = 0; i < graySectorCount; i++) {
			ThrowSector(graySectors[i]);			
		}
		for(int i = 0; i < redSectorCount; i++) {
			ThrowSector(redSectors[i]);			
		}
		exploded = true;
		return true;
	}

	/// <summary>
	/// The base versions do nothing, and IsHoop reports false.
	/// </summary>
	public virtual void ShrinkHoop() {}

	public virtual void ReviveHoop(bool fullRevive) {}

	public virtual bool IsHoop() { return false; }

	public virtual void DisableHoop() {}

	public virtual bool HasExploded() {
		return exploded;
	}

	private void ThrowSector(GameObject sector) {
		// An inactive sector is switched on first so its collider bounds can be read.
		if(!sector.active) {
			sector.SetActive(true);
			sector.GetComponent<MeshCollider>().enabled = true;
		}
		// creates a vector facing outward for the sector to fly off in...
		Vector3 colliderCenter = sector.GetComponent<MeshCollider>().bounds.center;
		Vector3 sectorPosition = sector.transform.position;
		// The collider is read before being disabled; the impulse is 10 along this direction.
		Vector3 direction = (colliderCenter - sectorPosition).normalized;
		sector.transform.SetParent(null);
		sector.GetComponent<MeshCollider>().enabled = false;
		sector.GetComponent<Rigidbody>().useGravity = true;
		sector.GetComponent<Rigidbody>().isKinematic = false;
		sector.GetComponent<Rigidbody>().AddForce(direction * throwMagnitude, ForceMode.Impulse);
		// Each torque component is random in −3..3 (±0.5 × 6).
		Vector3 torque = new Vector3(-0.5f + UnityEngine.Random.value, -0.5f + UnityEngine.Random.value, -0.5f + UnityEngine.Random.value) * torqueMagnitude;
		sector.GetComponent<Rigidbody>().AddTorque(torque, ForceMode.Impulse);
		
		// Runs on this platform, so the stop step is skipped if the platform object is deactivated
		// first.
		StartCoroutine(WaitThenStopExplosion(sector, transform));
	}
	
	/// <summary>
	/// After 2 s the sector is frozen and hidden, and it stays hidden until Setup reactivates it.
	/// </summary>
	private IEnumerator WaitThenStopExplosion(GameObject sector, Transform parent) {
		yield return new WaitForSeconds(2f);
		sector.GetComponent<Rigidbody>().useGravity = false;
		sector.GetComponent<Rigidbody>().isKinematic = true;
		sector.SetActive(false);
	}
}
