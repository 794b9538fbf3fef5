/*
 * Declares a MonoBehaviour with no members or behavior of its own.
 */
using UnityEngine;

public class SpawnPointChest : MonoBehaviour
{
}
