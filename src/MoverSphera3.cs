using UnityEngine;

/// <summary>
/// Moves the object forward while the left mouse button is held, at one unit per second.
/// </summary>
public class MoverSphera3 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Debug.Log("Entra");
            transform.Translate(Vector3.forward * 1 * Time.deltaTime);
            
        }
        
        
    }
}
