/*
 * Replaces this object with its fractured prefab at the same position and rotation, then destroys
 * the original.
 */
using UnityEngine;

public class Fracture : MonoBehaviour
{
    [Tooltip("\"Fractured\" is the object that this will break into")]

    public GameObject fractured;
    
    public void FractureObject()
    {
        Instantiate(fractured, transform.position, transform.rotation); //replaces itself with the fractured object
        Destroy(gameObject);
    }
}
