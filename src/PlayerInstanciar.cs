/*
 * Serializable class with no members; nothing in it runs.
 */
using MLAPI;
using MLAPI.Connection;
using UnityEngine;

[System.Serializable]
public class PlayerInstanciar
{
}
