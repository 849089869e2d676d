/*
 * Serializable bundle of references to a mall's manager objects, pool and root transform.
 */
using UnityEngine;

[System.Serializable]
public class MallContent
{
    public GameObject contentManager;
    public GameObject valueLibraries;
    public GameObject pool;
    public Transform mall;
}
