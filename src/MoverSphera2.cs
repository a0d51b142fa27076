using MLAPI;
using UnityEngine;

/// <summary>
/// Sphere player of the test scene; CrearRedPrueba2 places it along the forward axis.
/// </summary>
public class MoverSphera2 : NetworkBehaviour
{
    public void InicializarPosicion(Vector3 pos)
    {
        transform.position = pos;
    }
}
