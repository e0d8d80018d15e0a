/*
 * Unity component that holds two materials set in the inspector, one for corrupted territory and
 * one for cleansed territory.
 */
using UnityEngine;

public class MetaMapTerritoryMaterials : MonoBehaviour {
    public Material corruptedMaterial;
    public Material cleansedMaterial;
}
