/*
 * Serializable data record for one effect: its prefab, target node, placement and sorting options,
 * and duration; it holds no behavior.
 */
using UnityEngine;
using System;

[System.Serializable]
public class EntityEffectProto
{
	public string EffectID;
	public GameObject EffectPrefab;
	public string NodeID;
	public bool AttachToNode;
	public bool WhenNotAttachedUseRotationXCamera;
	public bool WhenNotAttachedUseRotationZTransform;
	public bool IsEntity;
	public bool DoNotChangeSortingOrder;
	public bool AllowMultipleInstances;
	/// <summary>
	/// Kept out of the Inspector but still public and serialized.
	/// </summary>
	[HideInInspector]
	public int UniqueNum;
	public float DurationInSec = -1f;
}
