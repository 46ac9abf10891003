/*
 * Component whose only data is a public IsActive flag.
 */
using UnityEngine;

public class SpawnablePlatform : MonoBehaviour
{
    public bool IsActive;
}
