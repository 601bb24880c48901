using UnityEngine;

public class ExampleFracture : MonoBehaviour
{
    public GameObject[] asteroids;
    public GameObject chonker;
    private int counter = 0;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("space") && counter < asteroids.Length)
        {
            asteroids[counter].GetComponent<Fracture>().FractureObject();
            counter = counter + 1;
        }
        // GetKey is true every frame the key is held, so the activation repeats without changing
        // anything.
        if (Input.GetKey("i"))
        {
            chonker.gameObject.SetActive(true);
        }
    }
}
